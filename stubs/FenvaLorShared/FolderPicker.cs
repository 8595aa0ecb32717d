// Stand-in for FenvaLor.Shared.FolderPicker, a Windows shell folder dialog. There is no dialog here: it
// never shows and always reports that nothing was picked.
namespace FenvaLor.Shared
{
    public class FolderPicker
    {
        /// <summary>
        /// The folder the dialog would open in.
        /// </summary>
        public string InputPath { get; set; }

        /// <summary>
        /// The picked folder; stays null.
        /// </summary>
        public string ResultPath { get; private set; }

        public bool? ShowDialog(object owner = null, bool throwOnError = false)
        {
            return false;
        }
    }
}

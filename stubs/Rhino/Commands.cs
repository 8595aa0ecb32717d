// Stand-in for the Rhino CAD host's API (RhinoCommon): the base of a plug-in command.
namespace Rhino.Commands
{
    public enum Result
    {
        Success,
        Cancel,
        Nothing,
        Failure,
    }

    public enum RunMode
    {
        Interactive,
        Scripted,
    }

    public abstract class Command
    {
        /// <summary>
        /// The name the user types to start the command.
        /// </summary>
        public abstract string EnglishName { get; }

        protected abstract Result RunCommand(RhinoDoc doc, RunMode mode);

        /// <summary>
        /// What the host does when the user starts the command.
        /// </summary>
        public Result Run(RhinoDoc doc, RunMode mode)
        {
            return RunCommand(doc, mode);
        }
    }
}

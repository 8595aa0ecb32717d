/*
 * Asks the user for a folder until one holds .3dm files at its top level, and returns their paths.
 * It returns an empty array if the user cancels.
 */
using Rhino;
using System.Text.Json;
using FenvaLor.Shared;
using System.IO;

namespace FenvaLor.Parsing;

internal static class InputOutput
{
    internal static string[] TryGetFolderWithRhinoFiles()
    {
        var files = Array.Empty<string>();
        do
        {
            var dir = PickFolder();
            // A cancelled dialog returns an empty string, and the loop ends with files still
            // empty.
            if (dir == string.Empty) break;

            files = Directory.GetFiles(dir, "*.3dm", SearchOption.TopDirectoryOnly);
            if (files.Length == 0) RhinoApp.WriteLine("Please select a folder which contains .3dm files");
        } while (files.Length == 0);
        return files;
    }

    private static string PickFolder()
    {
        var folderPicker = new FolderPicker { InputPath = "c:" };
        // A null dialog result counts as cancelled.
        if (folderPicker.ShowDialog(null, false).GetValueOrDefault())
        {
            return folderPicker.ResultPath;
        }
        return string.Empty;
    }
}

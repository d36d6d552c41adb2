// Stand-in for Plugin.FilePicker (not the plug-in's code): the open panel is asked on the
// console, the allowed types on standard output, the path as one line of standard input; an
// empty line or end of input cancels.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.FilePicker.Abstractions;

namespace Plugin.FilePicker.Abstractions
{
    public class FileData
    {
        public FileData(string filePath, string fileName)
        {
            FilePath = filePath;
            FileName = fileName;
        }

        public string FilePath { get; }
        public string FileName { get; }
    }
}

namespace Plugin.FilePicker
{
    public class CrossFilePicker
    {
        public static CrossFilePicker Current { get; } = new CrossFilePicker();

        public Task<FileData> PickFile(string[] allowedTypes = null)
        {
            Console.WriteLine($"[Open] path of a file ({string.Join(", ", allowedTypes ?? new[] { "any type" })}), empty to cancel:");
            var path = Console.In.ReadLine();
            if (string.IsNullOrEmpty(path))
            {
                return Task.FromResult<FileData>(null);
            }
            path = Path.GetFullPath(path);
            return Task.FromResult(new FileData(path, Path.GetFileName(path)));
        }
    }
}

using System.IO;
using Cysharp.Threading.Tasks;

/// <summary>
/// Async counterparts of System.IO.File for the settings readers.
/// </summary>
public static class FileEx
{
    public static async UniTask<string[]> ReadAllLinesAsync(string path)
    {
        return await File.ReadAllLinesAsync(path);
    }
}

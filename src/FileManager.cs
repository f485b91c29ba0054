using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

/// <summary>
/// Files of the game: levels, save and undo. Objects are written as JSON: the fields (public and
/// private) of [Serializable] classes, leaving out those at their type's default, with the type
/// name where a subclass sits in a base-typed field, so ChipBase, LevelRule and LevelTask
/// subclasses read back as themselves.
/// </summary>
public static class FileManager
{
    private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
    {
        ContractResolver = new DefaultContractResolver { IgnoreSerializableAttribute = false },
        TypeNameHandling = TypeNameHandling.Auto,
        DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate
    };

    public static bool Exists(string path)
    {
        return File.Exists(path);
    }

    /// <summary>
    /// Overwrites destPath if it exists.
    /// </summary>
    public static void Copy(string sourcePath, string destPath)
    {
        CreateDirectory(destPath);
        File.Copy(sourcePath, destPath, true);
    }

    /// <summary>
    /// A missing file is not an error.
    /// </summary>
    public static void Delete(string path)
    {
        if (File.Exists(path))
        {
            File.Delete(path);
        }
    }

    public static void Serialize(object obj, string path)
    {
        CreateDirectory(path);
        File.WriteAllText(path, JsonConvert.SerializeObject(obj, settings));
    }

    public static T Deserialize<T>(string path)
    {
        using (StreamReader reader = new StreamReader(path))
        {
            return Deserialize<T>(reader);
        }
    }

    public static T Deserialize<T>(byte[] bytes)
    {
        using (StreamReader reader = new StreamReader(new MemoryStream(bytes)))
        {
            return Deserialize<T>(reader);
        }
    }

    private static T Deserialize<T>(TextReader reader)
    {
        using (JsonTextReader jsonReader = new JsonTextReader(reader))
        {
            return JsonSerializer.Create(settings).Deserialize<T>(jsonReader);
        }
    }

    private static void CreateDirectory(string path)
    {
        string directory = Path.GetDirectoryName(path);
        if (!string.IsNullOrEmpty(directory))
        {
            Directory.CreateDirectory(directory);
        }
    }
}

using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// Holds the save as key=value lines of one file under Application.persistentDataPath. The file
/// is read when the save is first needed; changes stay in memory until Write.
/// </summary>
public class ReadWriteSaveManager : Singleton<ReadWriteSaveManager>
{
    // Name of the save file inside Application.persistentDataPath
    [SerializeField] private string fileName = "save.txt";

    private Dictionary<string, string> data;

    protected ReadWriteSaveManager() { }

    private string FilePath
    {
        get { return Path.Combine(Application.persistentDataPath, fileName); }
    }

    // A missing key, or a value of another type, gives the default.
    public int GetData(string key, int defaultValue, bool isReadingFirst = false)
    {
        int value;
        return int.TryParse(Get(key, isReadingFirst), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
    }

    public float GetData(string key, float defaultValue, bool isReadingFirst = false)
    {
        float value;
        return float.TryParse(Get(key, isReadingFirst), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
    }

    public bool GetData(string key, bool defaultValue, bool isReadingFirst = false)
    {
        bool value;
        return bool.TryParse(Get(key, isReadingFirst), out value) ? value : defaultValue;
    }

    public void SetData(string key, int value, bool isWritingNow = false)
    {
        Set(key, value.ToString(CultureInfo.InvariantCulture), isWritingNow);
    }

    public void SetData(string key, float value, bool isWritingNow = false)
    {
        Set(key, value.ToString("R", CultureInfo.InvariantCulture), isWritingNow);
    }

    public void SetData(string key, bool value, bool isWritingNow = false)
    {
        Set(key, value.ToString(), isWritingNow);
    }

    /// <summary>
    /// Writes every value held, including those set since the last write.
    /// </summary>
    public void Write()
    {
        if (data == null)
        {
            Read();
        }
        List<string> lines = new List<string>();
        foreach (KeyValuePair<string, string> pair in data)
        {
            lines.Add(pair.Key + "=" + pair.Value);
        }
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllLines(FilePath, lines);
    }

    /// <summary>
    /// Forgets every value and leaves an empty save on disk.
    /// </summary>
    public void Wipe()
    {
        data = new Dictionary<string, string>();
        Write();
    }

    private string Get(string key, bool isReadingFirst)
    {
        if (data == null || isReadingFirst)
        {
            Read();
        }
        string value;
        data.TryGetValue(key, out value);
        return value;
    }

    private void Set(string key, string value, bool isWritingNow)
    {
        if (data == null)
        {
            Read();
        }
        data[key] = value;
        if (isWritingNow)
        {
            Write();
        }
    }

    // Values in the file replace those in memory; keys set since the last write and missing from
    // the file are kept.
    private void Read()
    {
        if (data == null)
        {
            data = new Dictionary<string, string>();
        }
        if (File.Exists(FilePath))
        {
            foreach (string line in File.ReadAllLines(FilePath))
            {
                int split = line.IndexOf('=');
                if (split > 0)
                {
                    data[line.Substring(0, split)] = line.Substring(split + 1);
                }
            }
        }
    }

    // What is still held in memory reaches the disk when the game quits.
    private void OnApplicationQuit()
    {
        Write();
    }
}

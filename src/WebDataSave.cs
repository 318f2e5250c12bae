/*
 * Static helpers that write and read files under Application.persistentDataPath, plus a lazily
 * created instance accessor. Both writers create or overwrite the named file. The readers catch
 * exceptions, log the message, and return false or null instead of throwing.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

public class WebDataSave : MonoBehaviour
{
    static string PATH = "/StreamingAssets/";
    static WebDataSave m_instance;

    private WebDataSave()
    {
    }


    public static WebDataSave instance
    {
        get
        {
            // A behaviour made with new has no engine object and compares equal to null, so the
            // reference itself is checked.
            if (ReferenceEquals(m_instance, null))
            {
                m_instance = new WebDataSave();
            }

            return m_instance;
        }
    }


    public static void SaveBytes(string file_name, byte[] data)
    {
        // Path.Combine returns file_name unchanged when it is an absolute path, so such a name
        // escapes persistentDataPath.
        var filename = Path.Combine(Application.persistentDataPath, file_name);
        File.WriteAllBytes(filename, data);
    }

    public static void SaveTextDate(string file_name, byte[] data)
    {
        string filepath = Path.Combine(Application.persistentDataPath, file_name);

        // The bytes are decoded as UTF-8, and File.WriteAllText writes them back out as UTF-8.
        string dataString = Encoding.UTF8.GetString(data);
        File.WriteAllText(filepath, dataString);
    }

    public static bool FileExists(string name)
    {
        try
        {
            string path = Path.Combine(Application.persistentDataPath, name);

            if (File.Exists(path))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        catch (Exception e)
        {
            Debug.Log("file coldnot be read:" + e.Message);
            return false;
        }
    }

    public static string ReadText(string filename)
    {
        try
        {
            string path = Path.Combine(Application.persistentDataPath, filename);

            // ReadText returns null both when the file is missing and when reading fails, so
            // callers cannot tell the two apart.
            if (File.Exists(path))
            {
                return File.ReadAllText(path, Encoding.UTF8);
            }
            else
            {
                return null;
            }
        }
        catch (Exception e)
        {
            Debug.Log("file coldnot be read:" + e.Message);
            return null;
        }
    }
}

/*
 * Reads or overwrites a whole text file at a path; the text is never checked as JSON.
 */
using System.IO;

public class SL_JsonManager : Singleton<SL_JsonManager>
{
    //讀取Json檔
    public string LoadJsonData(string path)
    {
        return File.ReadAllText(path);
    }

    //寫入Json檔
    public void WriteJsonData(string path, string json)
    {
        File.WriteAllText(path, json);
    }
}

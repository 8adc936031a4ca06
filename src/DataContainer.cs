using System.IO;
using UnityEngine;

/// <summary>
/// The game's data, read once through DataBuilder from Resources/&lt;type&gt;_&lt;postfix&gt;.bytes;
/// setting the postfix again reads it anew.
/// </summary>
public static class DataContainer<T> where T : class
{
    static string postfix;
    static T data;

    public static void SetPostfix(string value)
    {
        postfix = value;
        data = null;
    }

    public static T Data
    {
        get
        {
            if (data == null)
            {
                TextAsset asset = Resources.Load<TextAsset>(typeof(T).Name + "_" + postfix);
                using (MemoryStream stream = new MemoryStream(asset.bytes))
                    data = (T)new DataBuilder().Deserialize(stream, null, typeof(T));
            }
            return data;
        }
    }
}

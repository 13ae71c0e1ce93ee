using System.IO;
using UnityEngine;

namespace EvbeNia.FileIO
{
  public class LgTxtFileReader
  {
    private FileStream fs;
    private StreamReader sr;

    public LgTxtFileReader()
    {
    }

    public bool Open( string filename )
    {
      bool bSuccess = false;
      return bSuccess;
    }

    public void Close()
    {
      sr.Close();
      fs.Close();
      sr = null;
      fs = null;
    }

//Strictly editor API, no exceptions accepted here unless you want to crash the build.
#if UNITY_EDITOR

    public static bool EditorReadFile( string fullpath, out string contents )
    {
      FileStream fs = null;
      StreamReader sr = null;

      contents = string.Empty;
      bool success = false;

      if( sr != null )
        sr.Close();
      if( fs != null )
        fs.Close();

      return success;
    }

#endif

    // filepath should be relative to the resources folder
    public string ReadFile(string relativefilepath)
    {
      var textAsset = Resources.Load(relativefilepath, typeof(TextAsset)) as TextAsset;
      LgBaseClass.DebugAssert(textAsset != null, "Text file does not exist at given path: " + relativefilepath);
      return textAsset.text;
    }
  }
}

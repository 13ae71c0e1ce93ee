/*
 * Generates a C# source file that declares a class of static Rect arrays, one fragment at a time
 * through a UTF-8 writer. Open must come first and Close last, and callers nest class and array
 * begin and end calls themselves. Array entries are held in a string so the trailing comma can be
 * dropped on close.
 */
using UnityEngine;
using System.IO;

namespace EvbeNia.FileIO
{
  public class LgCsFileWriter
  {
    private FileStream fs;
    private StreamWriter sw;
    /// <summary>
    /// Pending entry lines. WriteStaticRectArrayBegin resets it and WriteStaticRectArrayEnd writes
    /// it out.
    /// </summary>
    private string RectArrayEntries;

    public LgCsFileWriter()
    {
    }

    public bool Open(string filename)
    {
      bool bSuccess = true;

      fs = new FileStream( filename, FileMode.Create, FileAccess.Write );
      sw = new StreamWriter( fs, System.Text.Encoding.UTF8 );

      if( fs == null || sw == null )
        bSuccess = false;

      return bSuccess;
    }

    public void Close()
    {
      sw.Close();
      fs.Close();
      sw = null;
      fs = null;
    }

    public void WriteUsingStatement( string usingLib )
    {
      sw.Write( "using " + usingLib + ";\n" );
    }

    public void WriteComment( string comment )
    {
      sw.Write( "// " + comment + "\n" );
    }

    public void WriteNewline()
    {
      sw.Write( "\n" );
    }

    public void WriteClassBegin( string className )
    {
      sw.Write( "public class " + className + "\n" );
      sw.Write( "{\n" );
    }

    public void WriteClassEnd()
    {
      sw.Write( "}\n" );
    }

    public void WriteStaticRectArrayBegin( string arrayName )
    {
      sw.Write( "\tpublic static Rect[] " + arrayName + " = new Rect[] {\n" );
      RectArrayEntries = string.Empty;
    }

    public void WriteRectArrayEntry( Rect r )
    {
      // Invariant culture keeps the decimal point a dot on any locale. For example, a rect at
      // (1.5, 2) sized 10 by 4 becomes "new Rect(1.5f,2f,10f,4f),".
      RectArrayEntries += "\t\tnew Rect(" + r.xMin.ToString(System.Globalization.CultureInfo.InvariantCulture) + "f," + r.yMin.ToString(System.Globalization.CultureInfo.InvariantCulture) + "f," + r.width.ToString(System.Globalization.CultureInfo.InvariantCulture) + "f," + r.height.ToString(System.Globalization.CultureInfo.InvariantCulture) + "f),\n";
    }

    public void WriteStaticRectArrayEnd()
    {
      if( RectArrayEntries.Length > 0 )
      {
        // Cutting at the last comma removes the final comma and its newline; the newline is
        // written back below.
        RectArrayEntries = RectArrayEntries.Substring(0, RectArrayEntries.LastIndexOf(','));
      }
      sw.Write( RectArrayEntries + "\n" );
      sw.Write( "\t};\n" );
    }

  }
}

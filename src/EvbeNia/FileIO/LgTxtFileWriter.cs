/*
 * Writes UTF-8 text to a file, replacing it or appending to it. Open must be called before writing
 * and Close afterwards.
 */
using System.IO;

namespace EvbeNia.FileIO
{
  public class LgTxtFileWriter
  {
    private FileStream fs;
    private StreamWriter sw;

    public LgTxtFileWriter()
    {
    }

    public bool Open( string filename )
    {
      return Open( filename, false );
    }

    public bool Open( string filename, bool bAppend )
    {
      FileMode fileMode = FileMode.Create;
      // Append keeps the existing content and writes after it; Create truncates the file.
      if( bAppend )
        fileMode = FileMode.Append;

      bool bSuccess = true;

      fs = new FileStream( filename, fileMode, FileAccess.Write );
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

    public void WriteLine( string text )
    {
      // Ends with a bare "\n", not the platform newline.
      sw.Write( text + "\n" );
    }
    public void WriteNewline()
    {
      sw.Write( "\n" );
    }
  }
}

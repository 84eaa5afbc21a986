/*
 * Adapts Rhino's command line to a .NET Stream for Python standard input and output. Write
 * collects text until a chunk ends in a newline and then emits the whole line. Read shows any text
 * still held as its prompt before reading a line from the user. Seeking, length and position are
 * unsupported.
 */
using System.IO;
using System.Text;
using Rhino;
using Rhino.Commands;
using Rhino.Input.Custom;

namespace RhinoPython
{
  class RhinoStdInputOutputStream : Stream
  {
    /// <summary>
    /// Holds written text not yet ended by a newline.
    /// </summary>
    private readonly StringBuilder sb = new StringBuilder();

    /// <summary>
    /// Target for completed lines; when null, RhinoApp.Write is used.
    /// </summary>
    public System.Action<string> m_output;

    public override bool CanRead { get { return true; } }

    public override bool CanSeek { get { return false; } }

    public override bool CanWrite { get { return true; } }

    public override void Flush()
    {
    }

    public override long Length
    {
      get { throw new System.Exception("The method or operation is not implemented."); }
    }

    public override long Position
    {
      get { throw new System.Exception("The method or operation is not implemented."); }
      set { throw new System.Exception("The method or operation is not implemented."); }
    }

    /// <summary>
    /// Cancelling the prompt returns 0, which readers take as end of input. Input longer than the
    /// space left or than count is cut off and the rest is lost; for example, the 4-byte line
    /// "abc\n" into a 4096-byte buffer at offset 0 copies all 4 bytes.
    /// </summary>
    public override int Read(byte[] buffer, int offset, int count)
    {
      int rc = 0;
      GetString gs = new GetString();
      if (sb.Length > 0)
      {
        gs.SetCommandPrompt(sb.ToString());
        sb.Length = 0;
      }
      else
      {
        gs.SetCommandPrompt(">>");
      }
      gs.GetLiteralString();
      if (gs.CommandResult() == Result.Success)
      {
        string input = gs.StringResult() + "\n";
        byte[] bytes = Encoding.Default.GetBytes(input);
        if (bytes != null && bytes.Length > 0)
        {
          int space = buffer.Length - offset;
          rc = space < bytes.Length ? space : bytes.Length;
          rc = count < rc ? count : rc;
          System.Array.Copy(bytes, 0, buffer, offset, rc);
        }
      }
      gs.Dispose();
      return rc;
    }

    public override long Seek(long offset, SeekOrigin origin)
    {
      throw new System.Exception("The method or operation is not implemented.");
    }

    public override void SetLength(long value)
    {
      throw new System.Exception("The method or operation is not implemented.");
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
      string outputText = Encoding.Default.GetString(buffer, offset, count);
      // Carriage returns are removed so each line reaches the output with plain newline endings.
      outputText = outputText.Replace("\r", "");
      // Only the end of this chunk is checked, so a chunk with an inner newline but no trailing
      // one stays buffered.
      if (outputText.EndsWith("\n"))
      {
        sb.Append(outputText);
        if (m_output != null)
          m_output(sb.ToString());
        else
          RhinoApp.Write(sb.ToString());
        sb.Length = 0;
      }
      else
      {
        sb.Append(outputText);
      }
    }
  }
}

/*
 * Appends a ".field" or ".index" segment to a shared StringBuilder and cuts it back to the prior
 * length on Dispose, so nested using blocks build paths like .items.3.
 */
using System.Text;


public struct PathScope : System.IDisposable
{
  private readonly StringBuilder path;

  private readonly int length;

  private PathScope(StringBuilder path) {
    this.path = path;
    this.length = path.Length;
  }

  public PathScope(StringBuilder path, string field) : this(path) {
    path.Append(".").Append(field);
  }

  public PathScope(StringBuilder path, int index) : this(path) {
    path.Append(".").Append(index);
  }

  public void Dispose() {
    this.path.Length = this.length;
  }
}

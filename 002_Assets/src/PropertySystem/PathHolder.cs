using System;
using System.Text;

namespace PropertySystem
{
    /// <summary>
    /// Appends one member (a field name, or an array index) to a dotted property path for the life
    /// of a using block, e.g. "inventory.bots.3.count", and cuts the path back when disposed.
    /// </summary>
    public struct PathHolder : IDisposable
    {
        private readonly StringBuilder path;
        private readonly int length;

        public PathHolder(StringBuilder path, string member)
        {
            this.path = path;
            length = path.Length;
            if (length > 0)
                path.Append('.');
            path.Append(member);
        }

        public PathHolder(StringBuilder path, int index)
            : this(path, index.ToString())
        {
        }

        public void Dispose()
        {
            path.Length = length;
        }
    }
}

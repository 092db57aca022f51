/*
 * Minimal Icon type that only stores its constructor string.
 */
using System.Drawing;
using System.Windows;
namespace System.Drawing
{
    class Icon
    {
        string v;

        public Icon(string v)
        {
            this.v = v;
        }
    }
}

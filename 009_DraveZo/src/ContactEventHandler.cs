/*
 * Callback signature for a board contact: its id, position and size.
 */
using System.Windows;

namespace DraveZo
{
    public delegate void ContactEventHandler(int contactId, Point pt, Size size);
}

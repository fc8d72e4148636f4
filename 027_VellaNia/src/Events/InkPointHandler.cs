using System.Runtime.Versioning;

namespace VellaNia.Events
{
    //Delegate for InkPointEvents.
    public delegate void InkPointHandler(object sender, InkPointEventArgs e);
}

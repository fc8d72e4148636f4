using System.Runtime.Versioning;

namespace VellaNia.Events
{

    /// <summary>
    /// A group event is complete when all the strokes in a group are done being written.
    /// It is triggered after a time delay after they are all done.
    /// </summary>
    public delegate void GroupCompleteHandler(object sender, GroupCompletedEventArgs e);

    /// <summary>
    /// This is the group completion handler that receives the group's id instead of the group.
    /// </summary>
    public delegate void GroupCompleteIdHandler(object sender, GroupIDCompletedEventArgs e);
}

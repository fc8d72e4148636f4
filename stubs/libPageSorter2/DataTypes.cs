// Stand-in for libPageSorter2.DataTypes.PageId and GroupId of the maker's libPageSorter2 library: the host's
// string id of a page or of a page group, wrapped in its own type.
namespace libPageSorter2.DataTypes
{
    public class PageId
    {
        public PageId(string id)
        {
            Id = id;
        }

        public string Id { get; }

        public override string ToString()
        {
            return Id;
        }
    }

    public class GroupId
    {
        public GroupId(string id)
        {
            Id = id;
        }

        public string Id { get; }

        public override string ToString()
        {
            return Id;
        }
    }
}

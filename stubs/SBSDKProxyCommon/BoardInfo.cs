// Stand-in for BoardInfo of the maker's SBSDKProxyCommon library: the boards the proxy reports, one
// instance. No board is attached, so no window lies on a board and every board rectangle is empty.
using System.Collections.Generic;
using System.Drawing;

namespace SBSDKProxyCommon
{
    public class BoardInfo
    {
        private static BoardInfo instance;

        public static BoardInfo GetInstance(SBSDKProxyClient proxyClient)
        {
            return instance ?? (instance = new BoardInfo());
        }

        public void ResetBoardInfo()
        {
        }

        public List<int> WindowLocation(Rectangle windowRect)
        {
            return new List<int>();
        }

        public Rectangle GetBoardRect(int boardId)
        {
            return Rectangle.Empty;
        }
    }
}

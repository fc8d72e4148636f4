using System.IO;
using System.Linq;
using DraveZo;
using InkToolbars.Model.Favorites;
using InkToolbars.View.InkToolbar.ToolbarItemPanel.PenSelectionPanel;
using Xunit;

namespace Tests.InkToolbars
{
    public class FavoritesTests
    {
        /// <summary>
        /// The pen and stamp editors close with their own names for adding and replacing; the
        /// favourites panel adds on Create and replaces on Update, and Favorites.xml keeps the result.
        /// </summary>
        [Fact]
        public void AnEditorsAddAndReplaceReachTheFavouritesFile()
        {
            Assert.Equal(PenSelectionDialogCloseAction.Create, PenSelectionDialogCloseAction.AddAccept);
            Assert.Equal(PenSelectionDialogCloseAction.Create, PenSelectionDialogCloseAction.AddMarkerOrStampAsFavorite);
            Assert.Equal(PenSelectionDialogCloseAction.Update, PenSelectionDialogCloseAction.EditAccept);

            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            FavoriteToolsManager.GetInstance(path, true).AddFavorite(new FavoriteSpecialTool(FavoriteSpecialToolType.Spotlight));
            FavoriteToolsManager.GetInstance().AddFavorite(new FavoriteSpecialTool(FavoriteSpecialToolType.Magnifier));
            FavoriteToolsManager.GetInstance().ReplaceFavorite(0, new FavoriteSpecialTool(FavoriteSpecialToolType.ScreenShade));

            var kept = FavoriteToolsManager.GetInstance(path, true).GetFavorites().Cast<FavoriteSpecialTool>().Select(t => t.SpecialTooType);
            Assert.Equal("ScreenShade Magnifier", string.Join(" ", kept));
            File.Delete(path);
        }
    }
}

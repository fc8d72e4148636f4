// Stand-in for SharedBase.ObservableObject of the maker's SharedBase library: INotifyPropertyChanged base.
using System.ComponentModel;

namespace SharedBase
{
    public abstract class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

using System.ComponentModel;

namespace VAnalytics.CYVIVIA.Adapters
{
    /// <summary>
    /// Editor state over a model object T. Setting Data loads the editor from it (Back); Apply
    /// writes the editor state into it.
    /// </summary>
    public abstract class Adapter<T> : INotifyPropertyChanged where T : class
    {
        protected T _data;

        public event PropertyChangedEventHandler PropertyChanged;

        public T Data
        {
            get => _data;
            set
            {
                _data = value;
                Back();
            }
        }

        public virtual void Apply()
        {
            OnPropertyChanged(nameof(Data));
        }

        public virtual void Back()
        {
            OnPropertyChanged(nameof(Data));
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void Set<TV>(ref TV field, TV value, string propertyName)
        {
            if (Equals(field, value)) return;
            field = value;
            OnPropertyChanged(propertyName);
        }
    }
}

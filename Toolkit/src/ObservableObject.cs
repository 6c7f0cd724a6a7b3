using System.ComponentModel;

namespace Pritebex.Toolkit
{
    /// <summary>
    /// Base of the view models: raises PropertyChanged once per given name; an empty name tells
    /// bindings that every property changed.
    /// </summary>
    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(params string[] propertyNames)
        {
            var handler = PropertyChanged;
            if (handler == null)
            {
                return;
            }

            foreach (var name in propertyNames)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}

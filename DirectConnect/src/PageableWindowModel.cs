/*
 * A window model that builds its page list lazily: the first read of Pages calls ImportPages once,
 * caches the array and makes the first page active. Unload detaches each page element from its
 * view model and unloads that view model, then drops the cache, so the next read of Pages imports
 * a fresh set.
 */
using System.Linq;
using System.Windows;
using Pritebex.Toolkit;

namespace DirectConnect
{
    public abstract class PageableWindowModel : ObservableObject, IUnloadable
    {
        object[] _pages;
        object _activePage;

        protected abstract object[] ImportPages();

        public object[] Pages
        {
            get
            {
                if (_pages == null)
                {
                    _pages = ImportPages();
                    RaisePropertyChanged("Pages");
                    // With an empty array, FirstOrDefault leaves ActivePage null.
                    ActivePage = _pages.FirstOrDefault();
                }
                return _pages;
            }
        }

        public object ActivePage
        {
            get { return _activePage; }
            set
            {
                if (_activePage != value)
                {
                    _activePage = value;
                    RaisePropertyChanged("ActivePage");
                }
            }
        }

        public void Unload()
        {
            if (_pages != null)
            {
                foreach (var page in _pages)
                {
                    // Only pages that are FrameworkElements are detached, and only an IUnloadable
                    // DataContext is unloaded.
                    var element = page as FrameworkElement;
                    if (element != null)
                    {
                        var viewModel = element.DataContext as IUnloadable;
                        element.DataContext = null;
                        if (viewModel != null)
                            viewModel.Unload();
                    }
                }
                // ActivePage still holds the old page until Pages is read again.
                _pages = null;
            }
        }
    }
}

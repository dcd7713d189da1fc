/*
 * Represents one node in a category tree shown in a WPF list. Each node carries a display name, a
 * path key, a match predicate, a selection callback, a level and child nodes. It raises
 * PropertyChanged when its selection state flips. Setting IsSelected to true also invokes the
 * selection callback with the node itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Obrotro.GroupPolicy.Gui.ViewModel
{
    public sealed class CategoryViewModel : INotifyPropertyChanged
    {
        private bool _isSelected;

        /// <summary>
        /// Uses the same string for both display name and path, so nodes built this way have no
        /// separate localized label.
        /// </summary>
        public CategoryViewModel(string name, Func<CategoryViewModel, object, bool> matchFunc, Action<CategoryViewModel> selectedAction, CategoryType categoryType, int level)
        {
            Name = name;
            Path = name;
            MatchFunc = matchFunc;
            SelectedAction = selectedAction;
            CategoryType = categoryType;
            Level = level;
            Children = new List<CategoryViewModel>();
        }

        public CategoryViewModel(string path, string localizedPath, Func<CategoryViewModel, object, bool> matchFunc, Action<CategoryViewModel> selectedAction, CategoryType categoryType, int level)
        {
            // Takes the text after the last backslash of the localized path as the name, so
            // "Windows\Network" gives "Network". With no backslash the whole string is used, and
            // Path keeps the unlocalized value.
            var index = localizedPath.LastIndexOf('\\');
            Name = index == -1 ? localizedPath : localizedPath.Substring(index + 1);
            Path = path;
            MatchFunc = matchFunc;
            SelectedAction = selectedAction;
            CategoryType = categoryType;
            Level = level;
            Children = new List<CategoryViewModel>();
        }

        public static CategoryViewModel CreateSeparator()
        {
            // A separator matches nothing and ignores selection, so it can sit in the list without
            // filtering or acting.
            return new CategoryViewModel("Separator", (x, y) => false, (x) => { }, CategoryType.Separator, 0);
        }

        public string Name { get; private set; }
        
        public string Path { get; private set; }

        public Func<CategoryViewModel, object, bool> MatchFunc { get; private set; }

        public Action<CategoryViewModel> SelectedAction { get; private set; }

        public CategoryType CategoryType { get; private set; }

        public int Level { get; private set; }

        public int Indent
        {
            get
            {
                // Sixteen units per level, so a level 2 node is indented by 32.
                return Level * 16;                
            }
        }
        public IList<CategoryViewModel> Children { get; private set; }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                // Only a real change notifies, so assigning the same value twice neither raises
                // PropertyChanged nor reruns the callback. Deselecting notifies but never calls
                // SelectedAction.
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                    if (value)
                    {
                       SelectedAction(this);
                    }                    
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            // Copying the handler to a local keeps the null check and the call on the same
            // delegate if a subscriber detaches in between.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(name));
        }
    }
}

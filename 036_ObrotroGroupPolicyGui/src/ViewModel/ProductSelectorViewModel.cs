/*
 * Builds a flat list of the visible products and their visible versions for a drop-down, keeps a
 * summary text of which visible versions are selected, and republishes the decoder's
 * SupportedVersions token after half a second without further changes. Property values live in a
 * PropertyBag, and the bag's change events are re-raised as this object's PropertyChanged.
 * Checking an item calls back into UpdateDescription. A "SupportedVersions" change from the
 * decoder refreshes the description at once and restarts the timer, and when the timer fires,
 * Update refreshes the description again and copies the token. Closing the drop-down resets the
 * selected item to the first entry.
 */
using System;
using System.Linq;
using Obrotro.Collections;
using Obrotro.Presentation.Input;
using System.Windows.Threading;
using System.ComponentModel;
using Obrotro.GroupPolicy.Utilities;
using Obrotro.GroupPolicy.Gui.Resources;
using System.Collections.Generic;

namespace Obrotro.GroupPolicy.Gui.ViewModel
{
    public sealed class ProductSelectorViewModel : INotifyPropertyChanged
    {
        public ProductSelectorViewModel(VersionTokenDecoder decoder)
        {
            PropertyBag = new PropertyBag();
            // Every bag-backed property notifies through OnPropertyChanged, so the IsDropDownOpen
            // handling there sees changes made from any source.
            PropertyBag.PropertyChanged += (s, e) => OnPropertyChanged(e.PropertyName);

            Decoder = decoder;
            Decoder.PropertyChanged += DecoderPropertyChanged;
            // ToArray runs the iterator once, so the same item objects persist; enumerating the
            // lazy sequence again would build fresh items and lose their IsChecked and description
            // state.
            Items = CreateItems(decoder).ToArray();

            // Computed only once here: the selector is shown only when the decoder reports more
            // than one visible version.
            IsVisible = (decoder.CountOfVisibleVersions() > 1);
            // The first entry is the first visible product's header row; it is null when no
            // product is visible.
            SelectedItem = Items.FirstOrDefault();

            var interval = TimeSpan.FromSeconds(0.5f);
            // Bound to the dispatcher of the constructing thread, so TimerCallback runs on that
            // thread.
            Timer = new DispatcherTimer(interval, DispatcherPriority.Normal, (s, e) => TimerCallback(), Dispatcher.CurrentDispatcher);

            // Fills SelectedDescription and VersionToken now, so the view has values before any
            // decoder change arrives.
            Update();
        }
        
        #region Exposed Model

        public IEnumerable<ProductSelectorItemViewModel> Items { get; private set; }

        public ProductSelectorItemViewModel SelectedItem
        {
            get
            {
                return PropertyBag.Get<ProductSelectorItemViewModel>("SelectedItem");
            }
            
            set
            {
                PropertyBag.Set("SelectedItem", value);
            }
        }

        public bool IsDropDownOpen 
        {
            get
            {
                return PropertyBag.Get<bool>("IsDropDownOpen");
            }
            
            set
            {
                PropertyBag.Set("IsDropDownOpen", value);
            }                
        }        

        public bool IsVisible { get; private set; }

        public string SelectedDescription
        {
            get
            {
                return PropertyBag.Get<string>("SelectedDescription");
            }
            private set
            {
                PropertyBag.Set("SelectedDescription", value);
            }
        }

        public VersionTokenDecoder Decoder { get; private set; }

        public VersionToken VersionToken
        {
            get
            {
                return PropertyBag.Get<VersionToken>("VersionToken");
            }
            private set
            {
                PropertyBag.Set("VersionToken", value);
            }
        }

        #endregion

        #region Create Items

        /// <summary>
        /// Yields each visible product as an unindented header, followed by its visible versions as
        /// indented rows, so a hidden product also hides all its versions; every row shares
        /// UpdateDescription as its check callback.
        /// </summary>
        private IEnumerable<ProductSelectorItemViewModel> CreateItems(VersionTokenDecoder decoder)
        {
            foreach (var product in decoder.Products.Where(x => x.IsVisible))
            {
                var item = new ProductSelectorItemViewModel(new Action(UpdateDescription));
                item.Text = product.DisplayName;
                item.IsIndented = false;
                item.Token = product;

                yield return item;

                foreach (var version in product.ProductVersions.Where(x => x.IsVisible))
                {
                    var versionItem = new ProductSelectorItemViewModel(new Action(UpdateDescription));
                    versionItem.Text = version.DisplayVersion;
                    versionItem.IsIndented = true;
                    versionItem.Token = version;

                    yield return versionItem;
                }
            }
        }

        #endregion

        PropertyBag PropertyBag { get; set; }

        #region Update

        /// <summary>
        /// Stop then Start restarts the countdown, so a burst of changes less than 0.5 s apart
        /// leads to one Update, while the description is still refreshed on every change.
        /// </summary>
        void DecoderPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SupportedVersions")
            {   
                Timer.Stop();
                Timer.Start();

                UpdateDescription();
            }
        }

        DispatcherTimer Timer { get; set; }

        private void TimerCallback()
        {
            // Stopping first makes each restart produce a single Update.
            Timer.Stop();

            Update();
        }

        void Update()
        {
            // The description is refreshed first, and the token is republished after it.
            UpdateDescription();

            VersionToken = Decoder.SupportedVersions;
        }

        void UpdateDescription()
        {
            var description = CreateDescription();

            // Every row gets the same text as the owner, so an item template can show the summary
            // without reaching back to this object.
            foreach (var item in Items)
            {
                item.SelectedDescription = description;
            }

            SelectedDescription = description;
        }

        /// <summary>
        /// Reads the selection from the decoder's IsSelected flags, not from the items. Example:
        /// product A with visible versions 1 and 2, product B with 3, and a decoder count of 3.
        /// Selecting A1 and A2 gives 2, not 3, a single product, and all of A's 2 visible versions,
        /// so the result is A's all-versions text. Selecting A1 and B3 gives Multiple.
        /// </summary>
        string CreateDescription()
        {
            var selected = Decoder.Products
                           .Where(x => x.IsVisible)
                           .SelectMany(x => x.ProductVersions)
                           .Where(x => x.IsVisible && x.IsSelected);

            // selected is a deferred query, so Count, First and Select each enumerate it again.
            var selectedCount = selected.Count();

            if (selectedCount == 0)
            {
                return Strings.PolicyDetails_ProductSelector_None;
            }

            if (selectedCount == 1)
            {
                var version = selected.First();
                return Strings.PolicyDetails_ProductSelector_SingleProductSingleVersion(version.Product.DisplayName, version.DisplayVersion);
            }

            // Products are grouped by ShortName ignoring case, so names differing only in case
            // count as one product.
            var isSingleProduct = (selected.Select(v => v.Product.ShortName).Distinct(StringComparer.OrdinalIgnoreCase).Count() == 1);

            if (selectedCount == Decoder.CountOfVisibleVersions())
            {
                if (isSingleProduct)
                {
                    var product = selected.First().Product;
                    return Strings.PolicyDetails_ProductSelector_SingleProductAllVersions(product.DisplayName);
                }

                return Strings.PolicyDetails_ProductSelector_All;
            }

            if (isSingleProduct)
            {
                var product = selected.First().Product;
                // When every visible version of the one product is selected, the all-versions text
                // is used even if other products have versions that are not selected.
                var visibleCount = product.ProductVersions.Where(v => v.IsVisible).Count();

                if (selectedCount == visibleCount)
                {
                    return Strings.PolicyDetails_ProductSelector_SingleProductAllVersions(product.DisplayName);
                }

                return Strings.PolicyDetails_ProductSelector_SingleProductMultipleVersions(product.DisplayName);
            }

            return Strings.PolicyDetails_ProductSelector_Multiple;
        }

        #endregion

        #region PropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(string name)
        {
            // Closing the drop-down puts the selection back on the first row.
            if (name == "IsDropDownOpen")
            {
                if (IsDropDownOpen == false)
                {
                    SelectedItem = Items.FirstOrDefault();
                }
            }

            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion

        #region ProductSelectorItemViewModel

        /// <summary>
        /// A row of the drop-down. Token holds the product or version object it came from, and
        /// IsIndented marks version rows.
        /// </summary>
        public sealed class ProductSelectorItemViewModel : INotifyPropertyChanged
        {
            public ProductSelectorItemViewModel(Action changedAction)
            {
                PropertyBag = new PropertyBag();
                PropertyBag.PropertyChanged += (s, e) => OnPropertyChanged(e.PropertyName);

                ChangedAction = changedAction;
            }

            #region Exposed Model

            public string Text 
            {
                get
                {
                    return PropertyBag.Get<string>("Text");
                }
                
                set
                {
                    PropertyBag.Set("Text", value);
                }                
            }

            public bool IsChecked 
            {
                get
                {
                    return PropertyBag.Get<bool>("IsChecked");
                }
                
                set
                {
                    PropertyBag.Set("IsChecked", value);
                }                
            }

            public string SelectedDescription
            {
                get
                {
                    return PropertyBag.Get<string>("SelectedDescription");
                }
                set
                {
                    PropertyBag.Set("SelectedDescription", value);
                }
            }

            PropertyBag PropertyBag { get; set; }

            Action ChangedAction { get; set; }

            public bool IsIndented { get; set; }

            public object Token { get; set; }

            #endregion

            #region PropertyChanged

            public event PropertyChangedEventHandler PropertyChanged;

            void OnPropertyChanged(string name)
            {
                // The owner's callback runs before listeners hear of IsChecked, so the description
                // is rebuilt from the decoder's selection state first.
                if (name == "IsChecked")
                {
                    ChangedAction();
                }

                var handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs(name));
                }
            }

            #endregion
        }

        #endregion
    }
}

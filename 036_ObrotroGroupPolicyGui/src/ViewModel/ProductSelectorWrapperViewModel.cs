/*
 * Pairs a label with a ProductSelectorViewModel so a view can bind to both; each is set once in
 * the constructor through a private setter that raises PropertyChanged.
 */
using System.ComponentModel;

namespace Obrotro.GroupPolicy.Gui.ViewModel
{
	public sealed class ProductSelectorWrapperViewModel : INotifyPropertyChanged
	{
		public ProductSelectorWrapperViewModel(string labelText, ProductSelectorViewModel productSelector)
		{
			this.LabelText = labelText;
			this.ProductSelector = productSelector;
		}

		string _labelText;
		public string LabelText
		{
			get
			{
				return _labelText;
			}
			private set
			{
				_labelText = value;
				OnPropertyChanged("LabelText");
			}
		}

		ProductSelectorViewModel _productSelector;
		public ProductSelectorViewModel ProductSelector
		{
			get
			{
				return _productSelector;
			}
			private set
			{
				_productSelector = value;
				OnPropertyChanged("ProductSelector");
			}
		}

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;
		private void OnPropertyChanged(string propertyName)
		{
			// Copying the delegate first keeps the null check and the call on the same handler
			// list.
			var handler = this.PropertyChanged;
			if(handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		#endregion
	}
}

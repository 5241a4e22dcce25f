using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Ixnerix.reView
{
	/// <summary>
	/// Shows the body of a message, as its plain text or its HTML, and prints it.
	/// </summary>
	public partial class MailViewer : UserControl
	{
		/// <summary>
		/// The viewing modes, as the view mode buttons pass them in their CommandParameter.
		/// </summary>
		public const string TextMode = "Text";
		public const string HtmlMode = "Html";

		public OutlookStorage.Message Message
		{
			get { return (OutlookStorage.Message)GetValue(MessageProperty); }
			set { SetValue(MessageProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="Message"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty MessageProperty =
			DependencyProperty.Register("Message", typeof(OutlookStorage.Message), typeof(MailViewer), new UIPropertyMetadata(null, new PropertyChangedCallback(MessageChangedCallback)));

		public string CurrentViewMode { get; private set; }

		public MailViewer()
		{
			InitializeComponent();
			CurrentViewMode = TextMode;
		}

		private static void MessageChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			((MailViewer)sender).ShowMessage();
		}

		public void SetViewingMode(string mode)
		{
			CurrentViewMode = mode;
			ShowMessage();
		}

		private void ShowMessage()
		{
			bool html = CurrentViewMode == HtmlMode;
			textView.Visibility = html ? Visibility.Collapsed : Visibility.Visible;
			htmlView.Visibility = html ? Visibility.Visible : Visibility.Collapsed;

			textView.Text = Message == null ? string.Empty : Message.BodyText;
			if (html)
			{
				// NavigateToString does not take an empty text.
				htmlView.NavigateToString(Message == null || string.IsNullOrEmpty(Message.BodyHtml) ? "<html></html>" : Message.BodyHtml);
			}
		}

		public void Print()
		{
			PrintDialog dialog = new PrintDialog();
			if (dialog.ShowDialog() == true)
			{
				dialog.PrintDocument(((IDocumentPaginatorSource)CreateDocument()).DocumentPaginator, Message.Subject);
			}
		}

		public void PrintPreview()
		{
			Window preview = new Window()
			{
				Title = "Print preview",
				Owner = Window.GetWindow(this),
				Content = new FlowDocumentPageViewer() { Document = CreateDocument() }
			};
			preview.ShowDialog();
		}

		/// <summary>
		/// The printed page: the subject, the sender and the text of the message.
		/// </summary>
		private FlowDocument CreateDocument()
		{
			FlowDocument document = new FlowDocument();
			document.Blocks.Add(new Paragraph(new Bold(new Run(Message.Subject))));
			document.Blocks.Add(new Paragraph(new Run(Message.SenderMailAddress)));
			document.Blocks.Add(new Paragraph(new Run(Message.BodyText)));
			return document;
		}
	}
}

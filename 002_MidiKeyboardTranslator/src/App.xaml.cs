using System.Windows;

namespace MidiKeyboardTranslator
{
	/// <summary>
	/// Logique d'interaction pour App.xaml
	/// </summary>
	public partial class App : System.Windows.Application
	{
	}
}

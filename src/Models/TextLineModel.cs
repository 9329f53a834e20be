using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace CintaStudio.Models
{
    /// <summary>
    /// One line of label text with its own font. New lines take the same defaults as a saved
    /// line in the settings file: Arial at 24.
    /// </summary>
    public class TextLineModel : INotifyPropertyChanged
    {
        private string _text = "";
        private string _fontFamily = "Arial";
        private double _fontSize = 24;
        private bool _bold;
        private bool _italic;

        public string Text
        {
            get => _text;
            set { _text = value; OnPropertyChanged(); }
        }

        public string FontFamily
        {
            get => _fontFamily;
            set { _fontFamily = value; OnPropertyChanged(); }
        }

        public double FontSize
        {
            get => _fontSize;
            set { _fontSize = value; OnPropertyChanged(); }
        }

        public bool Bold
        {
            get => _bold;
            set { _bold = value; OnPropertyChanged(); }
        }

        public bool Italic
        {
            get => _italic;
            set { _italic = value; OnPropertyChanged(); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string name = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}

/*
 * Holds one coordinate reference system choice as a name, a description and an axis-swap flag.
 * Each value sits in a NotifyObject that raises this object's PropertyChanged with the Epsg itself
 * as sender, and instances are compared by Name alone.
 */
namespace Cyvovo.Beldalio.KuntaGml.MmlWfs
{
    using System.ComponentModel;

    public class Epsg : INotifyPropertyChanged
    {
        private NotifyObject<string> _name;
        private NotifyObject<string> _description;
        private NotifyObject<bool> _switchXy;

        public Epsg()
        {
            // All three values start empty or false; EpsgFactory.Create fills them in.
            _name = new NotifyObject<string>("", () => Name, this, RaisePropertyChanged);
            _description = new NotifyObject<string>("", () => Description, this, RaisePropertyChanged);
            _switchXy = new NotifyObject<bool>(false, () => SwitchXy, this, RaisePropertyChanged);
        }

        public string Name
        {
            get
            {
                return _name.Value;
            }
            set
            {
                _name.Value = value;
            }
        }

        public string Description
        {
            get
            {
                return _description.Value;
            }
            set
            {
                _description.Value = value;
            }
        }

        public bool SwitchXy
        {
            get
            {
                return _switchXy.Value;
            }
            set
            {
                _switchXy.Value = value;
            }
        }

        /// <summary>
        /// Shows as "name - description", for example "EPSG:3067 - ETRS89 / ETRS-TM35(E,N)"; an
        /// unknown name ends in " - " because its description is empty.
        /// </summary>
        public override string ToString()
        {
            return Name + " - " + Description;
        }

        public override bool Equals(object obj)
        {
            // Description and SwitchXy are ignored, so two entries with the same Name are equal
            // even when their other values differ.
            return (obj is Epsg && this.Name == (obj as Epsg).Name);
        }

        private void RaisePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(sender, e);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}

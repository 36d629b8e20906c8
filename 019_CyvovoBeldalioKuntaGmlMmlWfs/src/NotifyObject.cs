/*
 * Wraps one property value and raises change events on behalf of an owning object, so the owner
 * can implement INotifyPropertyChanged by passing one handler to each backing field. Assigning a
 * value equal to the current one raises PropertyNotChanged instead of the changing/changed pair.
 * Equality is only checked when both values implement IEquatable<T>.
 */
namespace Cyvovo.Beldalio.KuntaGml.MmlWfs
{
    using System;
    using System.Linq.Expressions;
    using System.ComponentModel;
    using VidLibNet;
    using Garnotro.Base.Drawing.Extensions;

    public class NotifyObject<T> : INotifyPropertyChanged, INotifyPropertyChanging
    {
        private T _val;
        private string _propertyName = "";
        /// <summary>
        /// The owner passed in; every event uses it as sender rather than this wrapper.
        /// </summary>
        private object _sender;

        public event PropertyChangedEventHandler PropertyChanged;
        public event PropertyChangingEventHandler PropertyChanging;
        public event PropertyNotChangedEventHandler PropertyNotChanged;

        public delegate void PropertyNotChangedEventHandler(object sender, PropertyChangedEventArgs e);

        public NotifyObject(T val, string PropertyName, object sender, PropertyChangedEventHandler PropertyChanged = default(PropertyChangedEventHandler), PropertyChangingEventHandler PropertyChanging = null, PropertyNotChangedEventHandler PropertyNotChanged = null)
        {
            this._val = val;
            this._propertyName = PropertyName;
            this._sender = sender;
            // Handlers passed as null add nothing to the events.
            this.PropertyChanged += PropertyChanged;
            this.PropertyChanging += PropertyChanging;
            this.PropertyNotChanged += PropertyNotChanged;
        }

        public NotifyObject(T val, Expression<Func<T>> Property, object sender, PropertyChangedEventHandler PropertyChanged = default(PropertyChangedEventHandler), PropertyChangingEventHandler PropertyChanging = null, PropertyNotChangedEventHandler PropertyNotChanged = null)
            : this(val, "", sender, PropertyChanged, PropertyChanging, PropertyNotChanged)
        {
            // Helpers.GetPropertyName is applied to the lambda and the owner, and its result is
            // the name used in every event this wrapper raises.
            _propertyName = Helpers.GetPropertyName(Property, sender);
        }

        public T Value
        {
            get
            {
                return this._val;
            }
            set
            {
                // The check is skipped when the current value is null or when T does not implement
                // IEquatable<T>. Epsg overrides Equals but is not IEquatable<Epsg>, so setting
                // SelectedEpsg always raises both events, while setting a string "a" to "a" ends
                // here.
                if (this._val != null && value is IEquatable<T> && this._val is IEquatable<T> && (this._val as IEquatable<T>).Equals(value))
                {
                    if (this.PropertyNotChanged != null)
                    {
                        this.PropertyNotChanged(_sender, new PropertyChangedEventArgs(this._propertyName));
                    }
                    return;
                }
                // Changing fires before the field is written and Changed fires after, so handlers
                // see the old value and then the new one.
                if (this.PropertyChanging != null)
                {
                    this.PropertyChanging(this._sender, new PropertyChangingEventArgs(this._propertyName));
                }
                this._val = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this._sender, new PropertyChangedEventArgs(this._propertyName));
                }
            }
        }

        public override string ToString()
        {
            // WfsClient formats _url through this to build its request address.
            return this._val.ToString();
        }
    }
}

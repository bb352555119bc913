/*
 * Base for view models that raises PropertyChanged only when a property set through SetProperty
 * actually changes. IsBusy is the one property it defines, and it uses that path.
 */
using System;

namespace SmartAccount._Calc
{
    public class ViewModelBase : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler
                    PropertyChanged;

        /// <summary>
        /// Compares with object.Equals, so two nulls count as equal. When the values are equal,
        /// nothing is stored, no event fires and false is returned. CallerMemberName supplies the
        /// calling property's name, such as "IsBusy".
        /// </summary>
        protected bool SetProperty<T>(
                             ref T storage,
                             T value,
                    [System.Runtime.CompilerServices.CallerMemberName]
                       string propertyName = null )
        {
            if ( object.Equals( storage, value ) )
            {
                return false;
            }
            storage = value;
            OnPropertyChanged( propertyName );
            return true;
        }

        
        /// <summary>
        /// Raises the event only when at least one handler is attached.
        /// </summary>
        protected void OnPropertyChanged(
                     [System.Runtime.CompilerServices.CallerMemberName]
                       string propertyName = null )
        {
            var handler = PropertyChanged;

            if ( handler != null )
            {
                PropertyChanged( this,
                      new System.ComponentModel
                          .PropertyChangedEventArgs( propertyName ) );
            }
        }


        private bool isbusy;
        public bool IsBusy
        {
            get
            {
                return this.isbusy;
            }
            set
            {
                this.SetProperty( ref this.isbusy, value );
            }
        }

    }
}

/*
 * MonoBehaviour view-model base for UnityWeld binding, with no model of its own; subclasses call
 * OnPropertyChanged with a property name to notify bound views.
 */
using System.ComponentModel;
using UnityEngine;

namespace ProjectTemplate
{
    [UnityWeld.Binding.Binding]
    public abstract class BaseViewModel : MonoBehaviour, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
    
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

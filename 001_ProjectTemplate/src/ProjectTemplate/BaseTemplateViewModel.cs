/*
 * Abstract view-model base that stores a model object received through Zenject constructor
 * injection and raises PropertyChanged so UnityWeld bindings can refresh; the nested Factory
 * creates a derived view model of type T from a Model argument.
 */
using System.ComponentModel;
using Zenject;

namespace ProjectTemplate
{
    [UnityEngine.Scripting.Preserve]
    [UnityWeld.Binding.Binding]
    public abstract class BaseTemplateViewModel<Model> : INotifyPropertyChanged
    {
        public Model model { get; private set; }

        [Inject]
        [UnityEngine.Scripting.Preserve]
        public BaseTemplateViewModel( Model model )
        {
            this.model = model;
        }

        [UnityEngine.Scripting.Preserve]
        public class Factory<T> : PlaceholderFactory<Model, T> where T : BaseTemplateViewModel<Model>
        {
            [Inject]
            [UnityEngine.Scripting.Preserve]
            public Factory(): base() 
            {}
        }

        public event PropertyChangedEventHandler PropertyChanged;
    
        protected void OnPropertyChanged(string propertyName)
        {
            // The null-conditional invoke skips raising the event when no listener has subscribed
            // yet.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

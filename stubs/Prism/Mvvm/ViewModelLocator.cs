// Stand-in for Prism (Prism.Forms): ViewModelLocator.AutowireViewModel, the attached property
// that gives page Views.X the view model ViewModels.XViewModel built by the container, with an
// INavigationService bound to that page. Also maps the XAML namespace http://prismlibrary.com.
using System;
using Prism.Ioc;
using Prism.Navigation;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Mvvm")]

namespace Prism.Mvvm
{
    public static class ViewModelLocator
    {
        public static readonly BindableProperty AutowireViewModelProperty =
            BindableProperty.CreateAttached("AutowireViewModel", typeof(bool?), typeof(ViewModelLocator), null,
                propertyChanged: OnAutowireViewModelChanged);

        public static bool? GetAutowireViewModel(BindableObject bindable)
        {
            return (bool?)bindable.GetValue(AutowireViewModelProperty);
        }

        public static void SetAutowireViewModel(BindableObject bindable, bool? value)
        {
            bindable.SetValue(AutowireViewModelProperty, value);
        }

        /// <summary>
        /// The view model type of a page type by name: the ".Views." namespace becomes
        /// ".ViewModels." and "ViewModel" is appended; null when the assembly has no such type.
        /// </summary>
        internal static Type TipoViewModel(Type tipoPagina)
        {
            var nome = tipoPagina.FullName.Replace(".Views.", ".ViewModels.") + "ViewModel";
            return tipoPagina.Assembly.GetType(nome);
        }

        /// <summary>
        /// The view model autowired on page, or null when the page has none of its own.
        /// </summary>
        internal static object ViewModelDi(Page pagina)
        {
            return GetAutowireViewModel(pagina) == true ? pagina.BindingContext : null;
        }

        private static void OnAutowireViewModelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if ((bool?)newValue != true)
                return;
            var tipo = TipoViewModel(bindable.GetType());
            if (tipo == null)
                return;
            var pagina = (Page)bindable;
            bindable.BindingContext = PrismContainer.Current.Resolve(tipo, new PageNavigationService(PrismContainer.Current, pagina));
        }
    }
}

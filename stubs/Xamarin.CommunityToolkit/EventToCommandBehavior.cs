// Stand-in for Xamarin.CommunityToolkit (not served here): EventToCommandBehavior runs a command
// whenever the named event of the element it is attached to is raised.
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Behaviors
{
    public class EventToCommandBehavior : Behavior<VisualElement>
    {
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        private VisualElement elemento;
        private EventInfo evento;
        private Delegate gestore;

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        /// <summary>
        /// Takes the element's binding context, so Command binds to the page's view model, and
        /// hooks the event named by EventName through reflection.
        /// </summary>
        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            elemento = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnElementoBindingContextChanged;

            evento = bindable.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException("Evento non trovato: " + EventName, nameof(EventName));
            var metodo = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvento));
            gestore = metodo.CreateDelegate(evento.EventHandlerType, this);
            evento.AddEventHandler(bindable, gestore);
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            evento?.RemoveEventHandler(bindable, gestore);
            bindable.BindingContextChanged -= OnElementoBindingContextChanged;
            BindingContext = null;
            elemento = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnElementoBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = elemento.BindingContext;
        }

        private void OnEvento(object sender, object e)
        {
            var comando = Command;
            // The command always runs with a null parameter; the toolkit's behavior has
            // CommandParameter and EventArgsConverter to pass a value instead.
            if (comando != null && comando.CanExecute(null))
            {
                comando.Execute(null);
            }
        }
    }
}

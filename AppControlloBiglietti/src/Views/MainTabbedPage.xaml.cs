using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace AppControlloBiglietti.Views
{
    public partial class MainTabbedPage : Xamarin.Forms.TabbedPage
    {
        /// <summary>
        /// This is the main screen with five tabs. Other pages drive it through MessagingCenter
        /// messages "Utente", "Pause", "ChangePage", "Abilita" and "Disabilita". Only the second
        /// string argument is checked.
        /// </summary>
        public MainTabbedPage()
        {
            BarBackgroundColor = Color.FromHex("23046a");
            BarTextColor = Color.White;
            //viene cambiata la pagina
            CurrentPageChanged += CurrentPageHasChanged;

            // This is Android only and moves the tab bar to the bottom. Because of it, each tab
            // needs an icon.
            On<Xamarin.Forms.PlatformConfiguration.Android>().SetToolbarPlacement(Xamarin.Forms.PlatformConfiguration.AndroidSpecific.ToolbarPlacement.Bottom);
            
            SelectedTabColor = Color.White;
            // 153 out of 255 is about 60% opacity, so unselected tabs look dimmed.
            UnselectedTabColor = Color.FromRgba(255, 255, 255, 153); /*153 è equivalente al 60% dell'opacità*/

            // InitializeComponent builds the five tabs from the XAML, so every Children index and
            // the TabbedPage field used below exist only after this call. The tab order is 0
            // Rapportino, 1 Posti, 2 Biglietto, 3 Termina, 4 Esci.
            InitializeComponent();

            //per non fare in modo che si possa accedere alla scheda errori grafici
            enableTer = false;
            //viene messo in ascolto di messaggi, se inviati da un altra parte della app, con il soggetto "Utente" e controllaà se il secondo messaggio è "vai"
            //in caso allora accederà alla pagina utente, per fare ciò cliccare sull'immagine dell'omino nella barra rossa in alto nella app
            MessagingCenter.Subscribe<string, string>(this, "Utente",
                (sender,arg) => 
                {
                    // Any other argument sent with "Utente" is ignored. The user page is pushed
                    // onto the stack of whichever tab is active.
                    if (arg == "vai")
                    {
                        /*
                         * riferimenti NavigableElement
                         *  per accedere alle funzioni della navigazione ad esempio, in questo caso, viene utilizzato il metodo PushAsync
                         *  che permette di aprire una nuova pagina che si trova all'interno del CurrentPage (la pagina attualmente attiva)
                         *  
                         *  Push Async altri riferimenti
                         *  passo in più della semplice assegnazione, è possibile inserire un booleano per indicare se si vuole utilizzare
                         *  l'animazione di scorrimento, di default è impostato su TRUE
                         */
                        this.CurrentPage.Navigation.PushAsync(new PaginaUtente());
                    }
                }
            );

            MessagingCenter.Subscribe<string, string>(this, "Pause",
                (sender,arg) =>
                {
                    // Only the "OnPausa" argument resets the ticket tab.
                    if(arg == "OnPausa")
                        {
                        //quando la app viene chiusa arriva un messaggio e essa svuoterà la navigation stack e ripristinerà il biglietto
                        //alla prima pagina, la sua condizione iniziale
                            TabbedPage.Children.FirstOrDefault(o => ((NavigationPage)o).RootPage is Biglietto).Navigation.PopToRootAsync();
                        }
                    return;
                }
            );

            // This needs at least four tabs in the XAML. Index 3 is Termina, which starts locked
            // whatever the XAML says.
            if(Children[3] != null)
            {
                /*
                 imposta la proprietà IsEnabled con soggetto false sulla terza pagina, l'ultima detentrice dell'NFC, all'avvio
                 è indipendente dalla dichiarazione xaml
                 */
                Children[3].SetValue(IsEnabledProperty, false);

                //si mette in ascolto, il metodo viene attivato nella pagina Biglietto nel code-behind
                //gli viene passato il messaggio, Il secondo deve essere Biglietto, in caso la app non funziona correttamente apparirà una schermata nera
                //in quanto la app farà riferimento alla pagina 4 anzichè alla terza correlata all'NFC
                //mandando a che TabbedPage punti alla pagina Biglietto, in questo caso la terza sul controllo
                MessagingCenter.Subscribe<string, string>(this, "ChangePage", (sender, arg) =>
                                                                    {
                                                                        if (arg == "Biglietto")
                                                                        {
                                                                            // Index 2 is the Biglietto tab because of the XAML
                                                                            // order. Moving tabs in the XAML changes which page
                                                                            // this opens.
                                                                            this.CurrentPage = this.Children[2];
                                                                            return;
                                                                        }
                                                                    }
                );
                //questo sistema di abilitazione e disabilitazione dello schermo è un sistema che è stato trovato provando e riprovando, non funzionava la semplice
                //impostazione delle proprietà di scheda visibile e disabilitata,

                /*
                 Il processo inziale prevede il settaggio di enableTer a True.
                 Una volta diventato true ed essendo non disabilitata e visibile all'utente accede all'ntree dell'app e va ad avvisare che
                 per la proprietà IsEnabled esso deve cambiare il soggetto, diventa true ed a quel punto viene oscurata la scheda in basso.
                 Poichè l'interfaccia utente su Xamarin non si aggiorna automaticamente è stato aggiunto il segmento di codice sotto questo che fa scomparire
                 una scheda fittizia, in questo caso viene creata una scheda vuota e viene aggiunta e poi subito dopo rimossa, sfruttando ciò che normalmente è un
                 effetto indesiderato che è provocato all'utente.
                 */
                MessagingCenter.Subscribe<string,string>(this,"Abilita",(sender,arg) => {
                    // Because of the enableTer guard, repeated "Abilita" messages do nothing until
                    // a "Disabilita" arrives. This also means "force" switches tabs only on the
                    // first unlock.
                    if(!enableTer)
                    {
                        enableTer = true;
                        Children[3].SetValue(IsEnabledProperty, true) ;
                        // Adding and then removing a hidden empty page makes the tab bar redraw,
                        // so the new IsEnabled state of the Termina tab shows. Setting the
                        // property alone does not update the bar.
                        var schedaFittizia = new Page();
                        schedaFittizia.IsVisible = false;
                        Children.Add(schedaFittizia);
                        Children.Remove(schedaFittizia);
                        //questo è un aggiunta pensata per il force start della seconda pagina,
                        //mandando il messaggio force avvisa la app di accedere alla lettura del NFC senza pressione sulla terza scheda
                        //questa lettura non provoca problemi a causa del tipo di lettore che viene utilizzato
                        if(arg == "force")
                        {
                            // With "force" the app jumps straight to the Termina tab, which has
                            // just been enabled, without the user tapping it.
                            CurrentPage = Children[3];
                        }
                    }
                });
                //metodo chiamato sulla pagina biglietto ed ogni volta che un biglietto non viene validato oltre la condizione iniziale
                //riaggiunta alla childres, rimossa e viene resettata la condizione iniziale a False
                MessagingCenter.Subscribe<string, string>(this, "Disabilita", 
                                                            (sender,arg) =>
                    {
                        // A lock when the tab is already locked does nothing, so it skips the
                        // extra add/remove redraw.
                        if (enableTer)
                            {
                                enableTer = false;
                                Children[3].SetValue(IsEnabledProperty, false);
                                var schedaFittizia = new Page();
                                schedaFittizia.IsVisible = false;
                                Children.Add(schedaFittizia);
                                Children.Remove(schedaFittizia);
                            }
                    }
                );
            }
        }

        //è questa condizione iniziale al momento di caricamento della tabbed page come tutto.
        bool enableTer { get; set; }
        /// <summary>
        /// This runs on every tab change and currently does nothing.
        /// </summary>
        void CurrentPageHasChanged(object sender, EventArgs e)
        {
        }
    }
}

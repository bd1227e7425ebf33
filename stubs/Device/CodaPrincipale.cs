// Stand-in for the phone (host): the phone's main (UI) thread. Everything the platform runs "on the main
// thread" (Device.BeginInvokeOnMainThread, timers, await continuations) is queued here and run in order by
// the one thread that pumps the queue.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Dispositivo
{
    /// <summary>
    /// Single-threaded SynchronizationContext: a work queue that the caller's thread pumps. It counts the
    /// async void operations in progress, so a caller can wait until the app is idle.
    /// </summary>
    public sealed class CodaPrincipale : SynchronizationContext
    {
        readonly Queue<(SendOrPostCallback, object)> coda = new Queue<(SendOrPostCallback, object)>();
        readonly AutoResetEvent segnale = new AutoResetEvent(false);
        readonly Stopwatch orologio = Stopwatch.StartNew();
        int operazioniInCorso;
        long ultimaAttivita;
        Thread threadAttivo;

        /// <summary>
        /// Errors that escaped the work run on the main thread (on a phone they would close the app).
        /// </summary>
        public List<Exception> Errori { get; } = new List<Exception>();

        /// <summary>
        /// True when the calling thread is the one pumping the queue now.
        /// </summary>
        public bool SulThreadPrincipale => Current == this && threadAttivo == Thread.CurrentThread;

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (coda)
            {
                coda.Enqueue((d, state));
                ultimaAttivita = orologio.ElapsedMilliseconds;
            }
            segnale.Set();
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (SulThreadPrincipale)
            {
                d(state);
                return;
            }
            using (var fatto = new ManualResetEventSlim())
            {
                Post(s => { try { d(s); } finally { fatto.Set(); } }, state);
                fatto.Wait();
            }
        }

        public override SynchronizationContext CreateCopy() => this;

        public override void OperationStarted()
        {
            Interlocked.Increment(ref operazioniInCorso);
        }

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref operazioniInCorso);
            lock (coda)
            {
                ultimaAttivita = orologio.ElapsedMilliseconds;
            }
            segnale.Set();
        }

        /// <summary>
        /// Runs an action as the main thread: this context is current while it runs.
        /// </summary>
        public void Esegui(Action azione)
        {
            var precedente = Current;
            var threadPrecedente = threadAttivo;
            SetSynchronizationContext(this);
            threadAttivo = Thread.CurrentThread;
            try
            {
                azione();
            }
            finally
            {
                threadAttivo = threadPrecedente;
                SetSynchronizationContext(precedente);
            }
        }

        /// <summary>
        /// Pumps the queue until it is empty, no async void operation is in progress and nothing was posted
        /// for the quiet period; stops anyway after the maximum time. Returns false on timeout.
        /// </summary>
        public bool AttendiInattivita(TimeSpan quiete, TimeSpan massimo)
        {
            bool inattivo = false;
            Esegui(() =>
            {
                long fine = orologio.ElapsedMilliseconds + (long)massimo.TotalMilliseconds;
                while (orologio.ElapsedMilliseconds < fine)
                {
                    if (EseguiUno())
                    {
                        continue;
                    }
                    long silenzio;
                    lock (coda)
                    {
                        silenzio = orologio.ElapsedMilliseconds - ultimaAttivita;
                    }
                    if (Volatile.Read(ref operazioniInCorso) <= 0 && silenzio >= quiete.TotalMilliseconds)
                    {
                        inattivo = true;
                        return;
                    }
                    segnale.WaitOne(20);
                }
            });
            return inattivo;
        }

        /// <summary>
        /// Keeps an error that escaped the app's code and reports it (on a phone the app would close).
        /// </summary>
        public void Segnala(Exception ex)
        {
            Errori.Add(ex);
            Console.Error.WriteLine("(phone) unhandled error: " + ex);
            Piattaforma.Avvisa("unhandled error: " + ex.GetType().Name + ": " + ex.Message);
        }

        /// <summary>
        /// Runs the first queued work item, if any.
        /// </summary>
        bool EseguiUno()
        {
            (SendOrPostCallback d, object state) lavoro;
            lock (coda)
            {
                if (coda.Count == 0)
                {
                    return false;
                }
                lavoro = coda.Dequeue();
                ultimaAttivita = orologio.ElapsedMilliseconds;
            }
            try
            {
                lavoro.d(lavoro.state);
            }
            catch (Exception ex)
            {
                Segnala(ex);
            }
            return true;
        }
    }
}

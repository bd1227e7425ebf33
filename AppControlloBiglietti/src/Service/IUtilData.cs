/*
 * Supplies the current date and time through a single method.
 */
namespace AppControlloBiglietti.Service
{
    using System;

    public interface IUtilData
    {
        DateTime GetDateNow();
    }
}

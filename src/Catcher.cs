/*
 * Turns any exception it receives into a new thrown Exception that carries only the original
 * message behind a fixed prefix.
 */
using System;

namespace ThridLibray
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public class Catcher
    {
       public static void Show(Exception exception)
        {
            throw new Exception("Exception caught:\n" + exception.Message);
        }
    }
}

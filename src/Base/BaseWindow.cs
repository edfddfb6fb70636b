/*
 * Empty Window subclass that only calls the base constructor.
 */
using System.Windows;
using LorroRix.Module;

namespace LorroRix.Base
{
    public class BaseWindow : Window
    {
        public BaseWindow() : base() { }
    }
}

// Stand-in for Microsoft.Xaml.Behaviors.Wpf's TargetedTriggerAction<T>: an action attached to an
// element (AssociatedObject) that works on a target object and runs Invoke when its trigger fires.

using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    public abstract class TargetedTriggerAction<T> : DependencyObject where T : class
    {
        private object targetObject;

        protected DependencyObject AssociatedObject { get; private set; }

        /// <summary>
        /// The object the action works on; when not set, the element the action is attached to.
        /// </summary>
        public object TargetObject
        {
            get { return targetObject ?? AssociatedObject; }
            set { targetObject = value; }
        }

        /// <summary>
        /// Attaches the action to an element (what a trigger does before it invokes the action).
        /// </summary>
        public void Attach(DependencyObject dependencyObject)
        {
            AssociatedObject = dependencyObject;
        }

        public void Detach()
        {
            OnDetaching();
            AssociatedObject = null;
        }

        protected abstract void Invoke(object parameter);

        protected virtual void OnDetaching()
        {
        }
    }
}

// Stand-in for Microsoft.Xaml.Behaviors.Wpf's trigger actions (TriggerAction, TargetedTriggerAction):
// an action attached to an element that runs Invoke when its trigger fires.

using System;
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    public abstract class TriggerAction : DependencyObject
    {
        private DependencyObject associatedObject;

        protected virtual Type AssociatedObjectTypeConstraint
        {
            get { return typeof(DependencyObject); }
        }

        protected DependencyObject AssociatedObject
        {
            get { return associatedObject; }
        }

        /// <summary>
        /// Attaches the action to an element; the element must fit the action's type constraint.
        /// </summary>
        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == associatedObject)
            {
                return;
            }
            if (associatedObject != null)
            {
                throw new InvalidOperationException("The action is already attached to another element.");
            }
            if (dependencyObject != null && !AssociatedObjectTypeConstraint.IsAssignableFrom(dependencyObject.GetType()))
            {
                throw new InvalidOperationException("The action cannot be attached to " + dependencyObject.GetType().Name + ".");
            }
            associatedObject = dependencyObject;
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            associatedObject = null;
        }

        protected abstract void Invoke(object parameter);

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }

    public abstract class TriggerAction<T> : TriggerAction where T : DependencyObject
    {
        protected override Type AssociatedObjectTypeConstraint
        {
            get { return typeof(T); }
        }

        protected new T AssociatedObject
        {
            get { return (T)base.AssociatedObject; }
        }
    }

    public abstract class TargetedTriggerAction : TriggerAction
    {
        public static readonly DependencyProperty TargetObjectProperty =
            DependencyProperty.Register("TargetObject", typeof(object), typeof(TargetedTriggerAction), new PropertyMetadata(null));

        /// <summary>
        /// The object the action works on; when not set, the element the action is attached to.
        /// </summary>
        public object TargetObject
        {
            get { return GetValue(TargetObjectProperty) ?? AssociatedObject; }
            set { SetValue(TargetObjectProperty, value); }
        }
    }

    public abstract class TargetedTriggerAction<T> : TargetedTriggerAction where T : class
    {
        protected T Target
        {
            get { return TargetObject as T; }
        }
    }
}

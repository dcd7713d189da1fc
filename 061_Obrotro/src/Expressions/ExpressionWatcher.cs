using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;

namespace Obrotro.Expressions
{
    /// <summary>
    /// Watches the values that a lambda expression reads from outside its own parameters
    /// (captured variables, static members and the members reached through them) and raises
    /// <see cref="ExpressionChanged" /> when one of them changes, so the owner can evaluate the
    /// expression again. Changes of the objects passed in as parameters are not watched here;
    /// the owners watch their items themselves.
    /// </summary>
    public sealed class ExpressionWatcher : IDisposable
    {
        /// <summary>
        /// One entry per member chain found in the expression, e.g. closure.settings.Threshold.
        /// </summary>
        private readonly List<MemberChain> _chains = new List<MemberChain>();

        /// <summary>
        /// The current subscriptions; rebuilt whenever a watched value changes, because a change
        /// near the root of a chain replaces the objects further along it.
        /// </summary>
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        /// <summary>
        /// The sources hold only this weak listener, so a long-lived captured object does not keep
        /// the watcher and its owner alive.
        /// </summary>
        private readonly WeakListener _listener;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExpressionWatcher" /> class.
        /// </summary>
        /// <param name="expression">
        /// The expression to watch; for a lambda expression, its body.
        /// </param>
        public ExpressionWatcher(Expression expression)
        {
            if (expression == null)
            {
                throw new ArgumentNullException(nameof(expression));
            }

            _listener = new WeakListener(this);
            new ChainCollector(_chains).Visit((expression as LambdaExpression)?.Body ?? expression);
            Subscribe();
        }

        /// <summary>
        /// Occurs when a value read by the expression has changed.
        /// </summary>
        public event EventHandler ExpressionChanged;

        /// <summary>
        /// Removes all subscriptions; no further events are raised.
        /// </summary>
        public void Dispose()
        {
            Unsubscribe();
            _chains.Clear();
        }

        private void OnSourceChanged()
        {
            // Resubscribe first, so handlers that evaluate the expression again see the new
            // objects wired.
            Unsubscribe();
            Subscribe();

            ExpressionChanged?.Invoke(this, EventArgs.Empty);
        }

        private void Subscribe()
        {
            foreach (var chain in _chains)
            {
                object current = chain.Root;
                var reachable = true;
                foreach (var member in chain.Members)
                {
                    // A null object in the middle of a chain ends it; members beyond it are
                    // wired once it is set, which its owner reports.
                    if (current == null && !IsStatic(member))
                    {
                        reachable = false;
                        break;
                    }

                    if (current is INotifyPropertyChanged notifier)
                    {
                        AddSubscription(new Subscription(notifier, member.Name));
                    }

                    current = GetValue(member, current);
                }

                if (reachable && current != null)
                {
                    // The chain's end value is used as a whole (an argument, a method target or
                    // an operand), so any change to it counts.
                    if (current is INotifyPropertyChanged notifier)
                    {
                        AddSubscription(new Subscription(notifier, null));
                    }
                    if (current is INotifyCollectionChanged collection)
                    {
                        AddSubscription(new Subscription(collection));
                    }
                }
            }
        }

        private void AddSubscription(Subscription subscription)
        {
            // One object may be read through several members; its event is wired only once, so
            // one change raises one ExpressionChanged.
            var wired = _subscriptions.Exists(x => x.SameEvent(subscription));
            if (!wired)
            {
                subscription.Attach(_listener);
            }
            _subscriptions.Add(subscription);
        }

        private void Unsubscribe()
        {
            var detached = new List<Subscription>();
            foreach (var subscription in _subscriptions)
            {
                if (!detached.Exists(x => x.SameEvent(subscription)))
                {
                    subscription.Detach(_listener);
                    detached.Add(subscription);
                }
            }
            _subscriptions.Clear();
        }

        private bool IsWatched(object sender, string propertyName)
        {
            foreach (var subscription in _subscriptions)
            {
                if (ReferenceEquals(subscription.Notifier, sender)
                    && (subscription.PropertyName == null
                        || string.IsNullOrEmpty(propertyName)
                        || subscription.PropertyName == propertyName))
                {
                    return true;
                }
            }
            return false;
        }

        private static bool IsStatic(MemberInfo member)
        {
            switch (member)
            {
                case FieldInfo field:
                    return field.IsStatic;
                case PropertyInfo property:
                    var getter = property.GetGetMethod(true);
                    return getter != null && getter.IsStatic;
                default:
                    return false;
            }
        }

        private static object GetValue(MemberInfo member, object target)
        {
            switch (member)
            {
                case FieldInfo field:
                    return field.GetValue(target);
                case PropertyInfo property:
                    return property.GetValue(target, null);
                default:
                    return null;
            }
        }

        /// <summary>
        /// A root value (null for a static member) and the members read from it in order.
        /// </summary>
        private sealed class MemberChain
        {
            public MemberChain(object root, List<MemberInfo> members)
            {
                Root = root;
                Members = members;
            }

            public object Root { get; }

            public List<MemberInfo> Members { get; }
        }

        /// <summary>
        /// Finds the member chains that do not start at a parameter of the expression.
        /// </summary>
        private sealed class ChainCollector : ExpressionVisitor
        {
            private readonly List<MemberChain> _chains;

            public ChainCollector(List<MemberChain> chains)
            {
                _chains = chains;
            }

            protected override Expression VisitMember(MemberExpression node)
            {
                // The outermost member expression is visited first, so the chain built here is
                // the whole chain.
                var members = new List<MemberInfo>();
                Expression current = node;
                while (current is MemberExpression member)
                {
                    members.Insert(0, member.Member);
                    current = member.Expression;
                }

                if (current == null)
                {
                    _chains.Add(new MemberChain(null, members));
                    return node;
                }
                if (current is ConstantExpression constant)
                {
                    _chains.Add(new MemberChain(constant.Value, members));
                    return node;
                }

                // Rooted at a parameter or a call: only the parts inside it may hold free values.
                return base.VisitMember(node);
            }

            protected override Expression VisitConstant(ConstantExpression node)
            {
                if (node.Value is INotifyPropertyChanged || node.Value is INotifyCollectionChanged)
                {
                    _chains.Add(new MemberChain(node.Value, new List<MemberInfo>()));
                }
                return node;
            }
        }

        /// <summary>
        /// One event subscription on a watched object.
        /// </summary>
        private sealed class Subscription
        {
            public Subscription(INotifyPropertyChanged notifier, string propertyName)
            {
                Notifier = notifier;
                PropertyName = propertyName;
            }

            public Subscription(INotifyCollectionChanged collection)
            {
                Collection = collection;
            }

            public INotifyPropertyChanged Notifier { get; }

            /// <summary>
            /// The property whose change counts; null for any property.
            /// </summary>
            public string PropertyName { get; }

            public INotifyCollectionChanged Collection { get; }

            /// <summary>
            /// Tells whether both subscriptions are to the same event of the same object.
            /// </summary>
            public bool SameEvent(Subscription other)
            {
                return ReferenceEquals(Notifier, other.Notifier) && ReferenceEquals(Collection, other.Collection);
            }

            public void Attach(WeakListener listener)
            {
                if (Notifier != null)
                {
                    Notifier.PropertyChanged += listener.OnPropertyChanged;
                }
                if (Collection != null)
                {
                    Collection.CollectionChanged += listener.OnCollectionChanged;
                }
            }

            public void Detach(WeakListener listener)
            {
                if (Notifier != null)
                {
                    Notifier.PropertyChanged -= listener.OnPropertyChanged;
                }
                if (Collection != null)
                {
                    Collection.CollectionChanged -= listener.OnCollectionChanged;
                }
            }
        }

        /// <summary>
        /// Forwards the sources' events to the watcher while it is alive, and unhooks itself
        /// from a source once the watcher has been collected.
        /// </summary>
        private sealed class WeakListener : WeakReference
        {
            public WeakListener(ExpressionWatcher target)
                : base(target)
            {
            }

            public void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                var target = (ExpressionWatcher)Target;
                if (target == null)
                {
                    ((INotifyPropertyChanged)sender).PropertyChanged -= OnPropertyChanged;
                    return;
                }

                if (target.IsWatched(sender, e.PropertyName))
                {
                    target.OnSourceChanged();
                }
            }

            public void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                var target = (ExpressionWatcher)Target;
                if (target == null)
                {
                    ((INotifyCollectionChanged)sender).CollectionChanged -= OnCollectionChanged;
                    return;
                }

                target.OnSourceChanged();
            }
        }
    }
}

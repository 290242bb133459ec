// Stand-in for Workflow Foundation 3 (System.Workflow.*), which this machine lacks, and for
// SharePoint's workflow host and activities. Plain: a binding reads and writes the named field of
// the root workflow, a sequence runs its children in order. Not WF3 and not SharePoint.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;
using Microsoft.SharePoint.WorkflowActions;

namespace System.Workflow.ComponentModel
{
    public sealed class DependencyProperty
    {
        public string Name { get; private set; }
        public Type PropertyType { get; private set; }

        /// <summary>
        /// In this stub ownerType is ignored and nothing is recorded, unlike WF3, which keys a
        /// registered property by its name and owner type.
        /// </summary>
        public static DependencyProperty Register(string name, Type propertyType, Type ownerType)
        {
            return new DependencyProperty { Name = name, PropertyType = propertyType };
        }
    }

    /// <summary>
    /// Points a property at the member Path of the activity called Name.
    /// </summary>
    public class ActivityBind
    {
        public string Name { get; set; }
        public string Path { get; set; }
    }

    public abstract class DependencyObject
    {
        private readonly Dictionary<DependencyProperty, object> _values = new Dictionary<DependencyProperty, object>();
        private readonly Dictionary<DependencyProperty, ActivityBind> _bindings = new Dictionary<DependencyProperty, ActivityBind>();

        public void SetBinding(DependencyProperty dependencyProperty, ActivityBind bind)
        {
            _bindings[dependencyProperty] = bind;
        }

        public object GetValue(DependencyProperty dependencyProperty)
        {
            ActivityBind bind;
            object value;
            if (_bindings.TryGetValue(dependencyProperty, out bind))
            {
                object target = BindingTarget(bind.Name);
                FieldInfo field = target.GetType().GetField(bind.Path);
                value = field != null ? field.GetValue(target) : target.GetType().GetProperty(bind.Path).GetValue(target);
            }
            else
            {
                _values.TryGetValue(dependencyProperty, out value);
            }
            return value ?? (dependencyProperty.PropertyType.IsValueType ? Activator.CreateInstance(dependencyProperty.PropertyType) : null);
        }

        public void SetValue(DependencyProperty dependencyProperty, object value)
        {
            ActivityBind bind;
            if (_bindings.TryGetValue(dependencyProperty, out bind))
            {
                object target = BindingTarget(bind.Name);
                FieldInfo field = target.GetType().GetField(bind.Path);
                if (field != null)
                {
                    field.SetValue(target, value);
                }
                else
                {
                    target.GetType().GetProperty(bind.Path).SetValue(target, value);
                }
            }
            else
            {
                _values[dependencyProperty] = value;
            }
        }

        internal abstract object BindingTarget(string name);
    }

    public enum ActivityExecutionStatus
    {
        /// <summary>
        /// Only Closed exists here, unlike WF3, whose status also has Initialized, Executing,
        /// Canceling, Closing, Compensating and Faulting.
        /// </summary>
        Closed
    }

    public sealed class ActivityExecutionContext
    {
        internal ActivityExecutionContext()
        {
        }
    }

    public class Activity : DependencyObject
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public CompositeActivity Parent { get; internal set; }

        protected internal virtual ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            return ActivityExecutionStatus.Closed;
        }

        /// <summary>
        /// A binding names the root workflow, the activity whose name the workflow's own bindings use.
        /// </summary>
        internal override object BindingTarget(string name)
        {
            Activity root = this;
            while (root.Parent != null)
            {
                root = root.Parent;
            }
            if (root.Name != name)
            {
                throw new InvalidOperationException("No activity " + name + " to bind to.");
            }
            return root;
        }
    }

    public class ActivityCollection : Collection<Activity>
    {
        private readonly CompositeActivity _owner;

        internal ActivityCollection(CompositeActivity owner)
        {
            _owner = owner;
        }

        protected override void InsertItem(int index, Activity item)
        {
            item.Parent = _owner;
            base.InsertItem(index, item);
        }
    }

    public class CompositeActivity : Activity
    {
        public CompositeActivity()
        {
            Activities = new ActivityCollection(this);
        }

        public ActivityCollection Activities { get; private set; }
        protected bool CanModifyActivities { get; set; }
    }
}

namespace System.Workflow.Activities
{
    public class SequenceActivity : CompositeActivity
    {
        protected internal override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            foreach (Activity activity in Activities)
            {
                // Each child runs at once on this thread and its returned status is ignored,
                // unlike WF3, which schedules a child and waits for it to close before starting
                // the next.
                activity.Execute(executionContext);
            }
            return ActivityExecutionStatus.Closed;
        }
    }
}

namespace System.Workflow.Runtime
{
    public sealed class CorrelationToken
    {
        public string Name { get; set; }
        public string OwnerActivityName { get; set; }
    }
}

namespace Microsoft.SharePoint.Workflow
{
    /// <summary>
    /// What the host hands a workflow started on an item.
    /// </summary>
    public class SPWorkflowActivationProperties
    {
        public SPWeb Web { get; internal set; }
    }

    public class SPItemKey
    {
    }

    /// <summary>
    /// The host's start of a workflow on an item.
    /// </summary>
    public static class SPWorkflowManager
    {
        public static void StartWorkflow(SPListItem item, RootWorkflowActivityWithData workflow)
        {
            workflow.GetType().GetField("__list").SetValue(workflow, item.ParentList.ID.ToString());
            workflow.GetType().GetField("__itemId").SetValue(workflow, item.ID);
            workflow.ActivationProperties = new SPWorkflowActivationProperties { Web = item.ParentList.ParentWeb };
            // The workflow runs to its end synchronously inside this call, unlike SharePoint's
            // StartWorkflow, which takes an item, a workflow association and event data and hands
            // the run to the workflow runtime.
            workflow.Execute(new ActivityExecutionContext());
        }
    }
}

namespace Microsoft.SharePoint.WorkflowActions
{
    using Microsoft.SharePoint.Workflow;
    using System.Workflow.Runtime;

    public class WorkflowDataField
    {
        public string Name { get; set; }
        public string Type { get; set; }
    }

    public class RootWorkflowActivityWithData : SequenceActivity
    {
        public RootWorkflowActivityWithData()
        {
            WorkflowFields = new List<WorkflowDataField>();
        }

        public List<WorkflowDataField> WorkflowFields { get; private set; }
        internal SPWorkflowActivationProperties ActivationProperties { get; set; }
    }

    public class WorkflowContext
    {
        /// <summary>
        /// Only Web is carried in this stub; SharePoint's WorkflowContext also gives the site,
        /// list, item and initiator.
        /// </summary>
        public SPWeb Web { get; internal set; }
    }

    /// <summary>
    /// Receives the activation properties that the host handed the workflow.
    /// </summary>
    public class OnWorkflowActivated : Activity
    {
        public static DependencyProperty WorkflowPropertiesProperty = DependencyProperty.Register("WorkflowProperties", typeof(SPWorkflowActivationProperties), typeof(OnWorkflowActivated));

        public CorrelationToken CorrelationToken { get; set; }
        public string EventName { get; set; }

        protected internal override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            SetValue(WorkflowPropertiesProperty, ((RootWorkflowActivityWithData)BindingTarget(Parent.Name)).ActivationProperties);
            return ActivityExecutionStatus.Closed;
        }
    }

    /// <summary>
    /// Makes the workflow context from the activation properties.
    /// </summary>
    public class ApplyActivation : Activity
    {
        public static DependencyProperty __ContextProperty = DependencyProperty.Register("__Context", typeof(WorkflowContext), typeof(ApplyActivation));
        public static DependencyProperty __WorkflowPropertiesProperty = DependencyProperty.Register("__WorkflowProperties", typeof(SPWorkflowActivationProperties), typeof(ApplyActivation));

        protected internal override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            SPWorkflowActivationProperties properties = (SPWorkflowActivationProperties)GetValue(__WorkflowPropertiesProperty);
            SetValue(__ContextProperty, new WorkflowContext { Web = properties.Web });
            return ActivityExecutionStatus.Closed;
        }
    }
}

/*
 * Builds a SharePoint workflow whose activities are added in this order: OnWorkflowActivated fills
 * __initParams, ApplyActivation uses it with __context, then a sequence runs PublishingAction
 * against hub list item 1. The action reads __context, __itemId and __list, and its outcome is
 * bound into Result and Message.
 */
namespace ZENTAVANPublishItemToHub
{
    using Microsoft.SharePoint;
    using Microsoft.SharePoint.Workflow;
    using Microsoft.SharePoint.WorkflowActions;
    using System;
    using System.Workflow.Activities;
    using System.Workflow.ComponentModel;
    using System.Workflow.Runtime;

    public class ZENTAVANPublishItemToHub : RootWorkflowActivityWithData
    {
        public string __list;
        public SPItemKey __item;
        public WorkflowContext __context;
        public SPWorkflowActivationProperties __initParams;
        public Guid __workflowId;
        public string __historylist;
        public string __tasklist;
        public int __itemId;
        public bool Result;
        public string Message;

        public ZENTAVANPublishItemToHub()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each binding Path names one of the public fields above, so renaming a field breaks its
        /// binding.
        /// </summary>
        private void InitializeComponent()
        {
            base.CanModifyActivities = true;
            ActivityBind activityBind1 = new ActivityBind();
            ActivityBind activityBind2 = new ActivityBind();
            ActivityBind activityBind3 = new ActivityBind();
            ActivityBind activityBind4 = new ActivityBind();
            ActivityBind activityBind5 = new ActivityBind();
            ActivityBind activityBind6 = new ActivityBind();
            ActivityBind activityBind7 = new ActivityBind();
            ActivityBind activityBind8 = new ActivityBind();
            CorrelationToken refObject = new CorrelationToken();
            WorkflowDataField listField = new WorkflowDataField();
            WorkflowDataField itemField = new WorkflowDataField();
            WorkflowDataField contextField = new WorkflowDataField();
            WorkflowDataField initParamsField = new WorkflowDataField();
            WorkflowDataField workflowIdField = new WorkflowDataField();
            WorkflowDataField historyListField = new WorkflowDataField();
            WorkflowDataField taskListField = new WorkflowDataField();
            WorkflowDataField itemIdField = new WorkflowDataField();
            WorkflowDataField resultField = new WorkflowDataField();
            WorkflowDataField messageField = new WorkflowDataField();
            this.PublishingAction1 = new PublishingWorkflowAction.PublishingAction();
            this.SequenceActivity1 = new SequenceActivity();
            this.ApplyActivation1 = new ApplyActivation();
            this.OnWorkflowActivated1 = new OnWorkflowActivated();

            // 
            // activitybind1
            // 
            activityBind1.Name = "ZENTAVANPublishItemToHub";
            activityBind1.Path = "Message";

            // 
            // activitybind2
            // 
            activityBind2.Name = "ZENTAVANPublishItemToHub";
            activityBind2.Path = "__context";

            // 
            // activitybind3
            // 
            activityBind3.Name = "ZENTAVANPublishItemToHub";
            activityBind3.Path = "Result";

            // 
            // activitybind4
            // 
            activityBind4.Name = "ZENTAVANPublishItemToHub";
            activityBind4.Path = "__itemId";

            // 
            // activitybind5
            // 
            activityBind5.Name = "ZENTAVANPublishItemToHub";
            activityBind5.Path = "__list";

            // 
            // PublishingAction1
            // 
            this.PublishingAction1.HubListId = "ZENTAVAN Hub Connections";
            this.PublishingAction1.HubListItem = 1;
            this.PublishingAction1.Name = "PublishingAction1";
            this.PublishingAction1.SetBinding(PublishingWorkflowAction.PublishingAction.PublicationResultMsgProperty, activityBind1);
            this.PublishingAction1.SetBinding(PublishingWorkflowAction.PublishingAction.__ContextProperty, activityBind2);
            this.PublishingAction1.SetBinding(PublishingWorkflowAction.PublishingAction.PublicationResultProperty, activityBind3);
            this.PublishingAction1.SetBinding(PublishingWorkflowAction.PublishingAction.ListItemProperty, activityBind4);
            this.PublishingAction1.SetBinding(PublishingWorkflowAction.PublishingAction.ListIdProperty, activityBind5);

            // 
            // SequenceActivity1
            // 
            this.SequenceActivity1.Activities.Add(this.PublishingAction1);
            this.SequenceActivity1.Description = "Step 1";
            this.SequenceActivity1.Name = "SequenceActivity1";

            // 
            // activitybind6
            // 
            activityBind6.Name = "ZENTAVANPublishItemToHub";
            activityBind6.Path = "__context";

            // 
            // activitybind7
            // 
            activityBind7.Name = "ZENTAVANPublishItemToHub";
            activityBind7.Path = "__initParams";

            // 
            // ApplyActivation1
            // 
            this.ApplyActivation1.Name = "ApplyActivation1";
            this.ApplyActivation1.SetBinding(ApplyActivation.__ContextProperty, activityBind6);
            this.ApplyActivation1.SetBinding(ApplyActivation.__WorkflowPropertiesProperty, activityBind7);

            // 
            // activitybind8
            // 
            activityBind8.Name = "ZENTAVANPublishItemToHub";
            activityBind8.Path = "__initParams";

            // 
            // refObject
            // 
            refObject.Name = "refObject";
            refObject.OwnerActivityName = "ZENTAVANPublishItemToHub";

            // 
            // OnWorkflowActivated1
            // 
            this.OnWorkflowActivated1.CorrelationToken = refObject;
            this.OnWorkflowActivated1.EventName = "OnWorkflowActivated";
            this.OnWorkflowActivated1.Name = "OnWorkflowActivated1";
            this.OnWorkflowActivated1.SetBinding(OnWorkflowActivated.WorkflowPropertiesProperty, activityBind8);

            // 
            // ZENTAVANPublishItemToHub
            // 
            this.Activities.Add(this.OnWorkflowActivated1);
            this.Activities.Add(this.ApplyActivation1);
            this.Activities.Add(this.SequenceActivity1);
            this.Name = "ZENTAVANPublishItemToHub";

            // 
            // __list
            // 
            listField.Name = "__list";
            listField.Type = "System.String";

            // 
            // __item
            // 
            itemField.Name = "__item";
            itemField.Type = "Microsoft.SharePoint.Workflow.SPItemKey, Microsoft.SharePoint, Version=14.0.0.0, Culture=neutral, PublicKeyToken=71e9bce111e9429c";

            // 
            // __context
            // 
            contextField.Name = "__context";
            contextField.Type = "Microsoft.SharePoint.WorkflowActions.WorkflowContext";

            // 
            // __initParams
            // 
            initParamsField.Name = "__initParams";
            initParamsField.Type = "Microsoft.SharePoint.Workflow.SPWorkflowActivationProperties";

            // 
            // __workflowId
            // 
            workflowIdField.Name = "__workflowId";
            workflowIdField.Type = "System.Guid";

            // 
            // __historylist
            // 
            historyListField.Name = "__historylist";
            historyListField.Type = "System.String";

            // 
            // __tasklist
            // 
            taskListField.Name = "__tasklist";
            taskListField.Type = "System.String";

            // 
            // __itemId
            // 
            itemIdField.Name = "__itemId";
            itemIdField.Type = "System.Int32";

            // 
            // Result
            // 
            resultField.Name = "Result";
            resultField.Type = "System.Boolean";

            // 
            // Message
            // 
            messageField.Name = "Message";
            messageField.Type = "System.String";
            this.WorkflowFields.Add(listField);
            this.WorkflowFields.Add(itemField);
            this.WorkflowFields.Add(contextField);
            this.WorkflowFields.Add(initParamsField);
            this.WorkflowFields.Add(workflowIdField);
            this.WorkflowFields.Add(historyListField);
            this.WorkflowFields.Add(taskListField);
            this.WorkflowFields.Add(itemIdField);
            this.WorkflowFields.Add(resultField);
            this.WorkflowFields.Add(messageField);
            this.CanModifyActivities = false;
        }

        private PublishingWorkflowAction.PublishingAction PublishingAction1;

        private SequenceActivity SequenceActivity1;

        private ApplyActivation ApplyActivation1;

        private OnWorkflowActivated OnWorkflowActivated1;
    }
}

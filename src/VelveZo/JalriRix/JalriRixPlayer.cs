/*
 * Scene component that runs a JalriRix asset with its own SceneContext when its In message arrives
 * or Run is called. It sends OnDone when the script completes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using VelveZo.Triggers;

namespace VelveZo.JalriRix
{
    public class JalriRixPlayer : EventBehaviour
    {
        [SerializeField]
        public JalriRix script;
        [SerializeField]
        public SceneContext objectContext;

        [SerializeField][HideInInspector]
        MessageReceiver In;
        [SerializeField][HideInInspector]
        MessageEvent OnDone = new MessageEvent();

        public override List<VelveZoBaseEventReceiver> receivers
        {
            get
            {
                return new List<VelveZoBaseEventReceiver>(){ In };
            }
        }

        public override List<VelveZoBaseEvent> senders
        {
            get
            {
                return new List<VelveZoBaseEvent>(){ OnDone };
            }
        }

        /// <summary>
        /// Keeps objectContext in step with the script's object slots whenever the component is
        /// edited.
        /// </summary>
        protected override void OnValidate()
        {
            base.OnValidate();
            if (script != null)
            {
                objectContext.SyncCallingPattern("JalriRixPlayer - " + name, script._objectSlots);

            }
        }

        public override void BindInputs()
        {
            In.Bind(Process);
        }

        /// <summary>
        /// Creates the In receiver only once; BindInputs later points it at Process.
        /// </summary>
        public override void CreateInputs()
        {
            if (In == null)
            {
                In = ScriptableObject.CreateInstance<MessageReceiver>();
                In.name = "In";
                In.SetOwnerMetadata(this, new Vector3(-26, 0, 0));
            }
        }

        void Process()
        {
            // OnDone fires when this run of the script completes.
            MessageDelegate done = null;
            // The handler removes itself, so each call triggers OnDone once. It is attached before
            // the run because a run with no threads can complete inside RunWithContext. If the
            // script is busy and drops this call, OnDone fires when the run already under way
            // completes.
            done = () => { script.onComplete -= done; OnDone.Trigger(); };
            script.onComplete += done;
            script.RunWithContext(objectContext);
        }

        protected override void OnSetOwners()
        {
            OnDone.SetOwnerInfo("OnDone", this, new Vector3(25, 0, 0));
        }

        public void Run()
        {
            Process();
        }

        public void Stop(bool soft=true)
        {
            script.Stop(soft);
        }
    }
}

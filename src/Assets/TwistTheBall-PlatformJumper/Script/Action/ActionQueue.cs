using System.Collections.Generic;
using UnityEngine;

namespace QuaroNor
{
    public class ActionQueue
    {
        private List<GeneralAction> actions = new List<GeneralAction>();

        /// <summary>
        /// new action will be added to queue
        /// then run each action in the batch by order of queue
        /// </summary>
        public void enqueue(GeneralAction action)
        {
            // The newest action goes to index 0, so the oldest action, the one running, is always
            // the last element.
            actions.Insert(0, action);
            // Start only when the queue was empty; otherwise the running action's completion
            // starts this one in turn.
            if(actions.Count == 1)
            {
                action.start(() =>
                {
                    onActionCompleted(action);
                });
            }
        }

        private void onActionCompleted(GeneralAction action)
        {
            // Ignore a completion from an action that is no longer the running one, for example
            // after clear() emptied the list.
            if (actions.Count == 0 || actions[actions.Count - 1] != action)
            {
                return;
            }
            actions.RemoveAt(actions.Count - 1);
            if (actions.Count > 0)
            {
                GeneralAction next = actions[actions.Count - 1];
                next.start(() =>
                {
                    onActionCompleted(next);
                });
            }
        }

        /// <summary>
        /// Remove all action in the queue
        /// </summary>
        public void clear()
        {
            actions.Clear();
        }
    }
}

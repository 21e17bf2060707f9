/*
 * Lets an action's start behaviour be supplied as a delegate: delegateStart stores it and returns
 * this for chaining, and start calls it with onComplete.
 */
using UnityEngine;

namespace QuaroNor
{
    public class DelegateAction : GeneralAction
    {
        public DLG_Start doStart;

        public delegate void DLG_Start(System.Action onComplete);

        public void start(System.Action onComplete)
        {
            doStart(onComplete);
        }

        public DelegateAction delegateStart(DLG_Start doStart)
        {
            this.doStart = doStart;
            return this;
        }

    }
}

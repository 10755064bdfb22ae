/*
 * Lets an object raise one Changed event carrying plain EventArgs.
 */
using System;

namespace VALNOTEC.ProPricer.Model.General {
    public interface INotifyChanged {
        event EventHandler Changed;
    }
}

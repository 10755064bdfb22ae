/*
 * Editable object contract covering new and editable checks, broken rules, a begin/cancel/end edit
 * cycle and deletion. BeginEdit and Delete take an IEditClient, while CancelEdit and EndEdit take
 * an IClient; every client parameter defaults to null. IsEditing has three overloads: no client,
 * an IClient or an IEditClient.
 */
using System;

using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model;
namespace VALNOTEC.ProPricer.Model.General
{
    public interface ICoreEditableObject: ICoreObject
    {
        CoreEditableObject Component { get; }
        BOBrokenRuleCollection BrokenRules { get; }

        Boolean IsNew();
        Boolean IsEditable();
        Boolean IsEditing();
        Boolean IsEditing(IClient client);
        Boolean IsEditing(IEditClient client);

        void BeginEdit(IEditClient client = null);
        void CancelEdit(IClient client = null);
        void EndEdit(IClient client = null);

        Boolean IsDeletable();
        void Delete(IEditClient client = null);
    }
}

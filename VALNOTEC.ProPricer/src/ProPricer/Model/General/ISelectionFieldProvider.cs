/*
 * Tests for a selection field and looks one up by name, value type and category.
 */
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General
{
    internal interface ISelectionFieldProvider
    {
        bool ContainsField(Selection.Field field);

        Selection.Field GetField(string name, System.Type valueType, SelectionFieldCategory category);
    }
}

/*
 * Helpers that tell RTF from plain text by its "{\rtf1" header and convert between the two using a
 * temporary WinForms RichTextBox, disposed after each call. Null and plain text are handled
 * without creating the control.
 */
using System;
using System.Windows.Forms;

namespace VALNOTEC.ProPricer.General
{
    public static class RichTextUtils
    {
        public static bool IsEmpty(string text)
        {
            if (String.IsNullOrEmpty(text))
                return true;

            if (!IsRichText(text))
                return false;

            // RTF counts as empty when selecting all of its content yields an empty selection, so
            // markup with no visible text is empty.
            using (var richTextBox = new RichTextBox())
            {
                richTextBox.Rtf = text;
                richTextBox.SelectAll();

                return (richTextBox.SelectionType == RichTextBoxSelectionTypes.Empty);
            }
        }

        public static string GetPlainText(string text)
        {
            // Null becomes an empty string; plain text is returned as is, and RTF is reduced to
            // its text.
            text = text ?? String.Empty;

            if (!IsRichText(text))
                return text;

            using (var richTextBox = new RichTextBox())
            {
                richTextBox.Rtf = text;
                return richTextBox.Text;
            }
        }

        public static string GetRichText(string text)
        {
            text = text ?? String.Empty;

            if (IsRichText(text))
                return text;

            // The control wraps plain text in RTF; text already in RTF passes through unchanged.
            using (var richTextBox = new RichTextBox())
            {
                richTextBox.Text = text;
                return richTextBox.Rtf;
            }
        }

        public static bool IsRichText(string text)
        {
            if (String.IsNullOrEmpty(text))
                return false;

            // Only this exact, case-sensitive prefix counts as RTF.
            return (
                ("{\\rtf1".Length <= text.Length) && (text.Substring(0, "{\\rtf1".Length) == "{\\rtf1")
            );
        }
    }
}

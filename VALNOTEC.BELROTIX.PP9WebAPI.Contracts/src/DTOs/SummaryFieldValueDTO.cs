/*
 * Holds a summary field value in one of several typed slots; each constructor fills at most one
 * slot and leaves the others null.
 */
using System;

namespace VALNOTEC.BELROTIX.PP9WebAPI.DTOs
{
    public class SummaryFieldValueDTO
    {
        public SummaryFieldValueDTO() { }

        /// <summary>
        /// A string argument goes into ListValue, not into TextValue.
        /// </summary>
        public SummaryFieldValueDTO(string listValue)
        {
            this.ListValue = listValue;
        }

        /// <summary>
        /// A DateTime argument sets DateValue only, while NumberValue, TextValue and TitleName stay
        /// null.
        /// </summary>
        public SummaryFieldValueDTO(DateTime dateValue)
        {
            this.DateValue = dateValue;
        }

        public string ListValue;        
        public DateTime? DateValue;
        public double? NumberValue { get; set; }
        public string TextValue { get; set; }
        public string TitleName { get; set; }
    }
}

/*
 * Holds text content as a value object whose equality rests on the trimmed text.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects
{
		public sealed class Content : ValueObject<Content>
		{
				public Content(string content)
				{
						// Non-empty text is trimmed; null stays null, and whitespace-only text
						// becomes empty, so IsEmpty is then true.
						Value = !String.IsNullOrEmpty(content) ? content.Trim() : content;
				}

				public bool IsEmpty => String.IsNullOrEmpty(Value);

				public string Value { get; private set; }

				protected override IEnumerable<object> GetValueObjectAttributes()
				{
						return new object[] { Value };
				}
		}
}

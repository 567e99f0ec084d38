using System;

namespace CyvaTia
{
	/// <summary>
	/// This is a plain data holder in which every property has a public setter. The parameterless
	/// constructor leaves strings and arrays null, Value and ObjectStatus at 0, and both flags
	/// false.
	/// </summary>
	public class Achievement
	{
		public Achievement ()
		{
		}
		
		/// <summary>
		/// The parameter order does not follow the property order, and several strings and KeyValue
		/// arrays sit side by side, so a positional swap compiles silently. Named arguments avoid
		/// that.
		/// </summary>
		public Achievement (string Title, 
				string AchievementCode, 
				string DescriptionAfter,
				int Value,
				bool IsUnlocked,
				KeyValue[] DescriptionsAfter,
				string AchievementID,
				KeyValue[] Titles,
				KeyValue[] DescriptionsBefore,
				int ObjectStatus,
				string DescriptionBefore,
				bool IsHidden
		                    )
		{
			this.Title = Title;
			this.AchievementCode = AchievementCode;
			this.DescriptionAfter = DescriptionAfter;
			this.Value = Value;
			this.IsUnlocked = IsUnlocked;
			this.DescriptionsAfter = DescriptionsAfter;
			this.AchievementID = AchievementID;
			this.Titles = Titles;
			this.DescriptionsBefore = DescriptionsBefore;
			this.ObjectStatus = ObjectStatus;
			this.DescriptionBefore = DescriptionBefore;
			this.IsHidden = IsHidden;
		}
		
		/// <summary>
		/// Gets the title.
		/// </summary>
		/// <value>
		/// The title.
		/// </value>
		public string Title { get; set; }

		/// <summary>
		/// Gets the achievement code.
		/// </summary>
		public string AchievementCode { get; set; }

		/// <summary>
		/// Gets the description after.
		/// </summary>
		/// <value>
		/// The description after.
		/// </value>
		public string DescriptionAfter { get; set; }

		/// <summary>
		/// Gets the achievement identifier.
		/// </summary>
		/// <value>
		/// The achievement identifier.
		/// </value>
		public string AchievementID { get; set; }

		/// <summary>
		/// Gets the description before.
		/// </summary>
		/// <value>
		/// The description before.
		/// </value>
		public string DescriptionBefore { get; set; }

		/// <summary>
		/// Gets a value indicating whether this <see cref="CyvaTia.Achievement"/> is unlocked.
		/// </summary>
		/// <value>
		/// <c>true</c> if unlocked; otherwise, <c>false</c>.
		/// </value>
		public bool IsUnlocked { get; set; }

		/// <summary>
		/// Gets a value indicating whether this <see cref="CyvaTia.Achievement"/> is hidden.
		/// </summary>
		/// <value>
		/// <c>true</c> if hidden; otherwise, <c>false</c>.
		/// </value>
		public bool IsHidden { get; set; }

		/// <summary>
		/// Gets the status.
		/// </summary>
		/// <value>
		/// The status.
		/// </value>
		public int ObjectStatus { get; set; }

		/// <summary>
		/// Gets the value.
		/// </summary>
		public int Value { get; set; }

		/// <summary>
		/// Gets the descriptions after.
		/// </summary>
		/// <value>
		/// The descriptions after.
		/// </value>
		public KeyValue[] DescriptionsAfter { get; set; }

		/// <summary>
		/// Gets the titles.
		/// </summary>
		/// <value>
		/// The titles.
		/// </value>
		public KeyValue[] Titles { get; set; }

		/// <summary>
		/// Gets the descriptions before.
		/// </summary>
		/// <value>
		/// The descriptions before.
		/// </value>
		public KeyValue[] DescriptionsBefore { get; set; }
		
		/// <summary>
		/// Returns a <see cref="System.String"/> that represents the current <see cref="CyvaTia.Achievement"/>.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String"/> that represents the current <see cref="CyvaTia.Achievement"/>.
		/// </returns>
		public override string ToString ()
		{
			// Arrays are formatted with their default ToString, which gives the type name
			// "KeyValue[]" rather than the contents. Null arrays and strings format as empty text.
			return string.Format ("[Achievement: Title={0}, AchievementCode={1}, DescriptionAfter={2}, Value={3}, IsUnlocked={4}, DescriptionsAfter={5}, AchievementID={6}, Titles={7}, DescriptionsBefore={8}, ObjectStatus={9}, DescriptionBefore={10}, IsHidden={11}]", Title, AchievementCode, DescriptionAfter, Value, IsUnlocked, DescriptionsAfter, AchievementID, Titles, DescriptionsBefore, ObjectStatus, DescriptionBefore, IsHidden);
		}
	}
}

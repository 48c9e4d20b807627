/*
 * Holds one typed value for the host and reports each real change, by name, to the owner's
 * property change tracker. Only the owner and the name are kept; the other constructor arguments
 * are not stored.
 */
using System;
using System.Collections;
using System.Linq;

namespace SOLNOTEC.SDK
{
	//
	//  A named value the host sees; a change is reported through the owner's change tracker
	//
	public class SOLNOTECProperty<T>
	{

		#region Variables


		private readonly ICPLLCOwner priOwner;
		private readonly string priName;
		private T priValue;


		#endregion Variables

		#region Constructors


		public SOLNOTECProperty( ICPLLCOwner owner, string name, object label, object unit, object minimum, object maximum, bool isInformational, bool isFeedback, bool isHidden, object values, object format, object group, object order, string description )
		{
			priOwner = owner;
			priName = name;
		}


		#endregion Constructors

		#region Methods


		public override string ToString()
		{
			// A collection other than a string prints as a bracketed list, so a list of 1 and 2
			// gives "[1, 2]". A null value prints as an empty string.
			if( priValue is IEnumerable items && !( priValue is string ) )
				return "[" + string.Join( ", ", items.Cast<object>() ) + "]";
			return priValue?.ToString() ?? string.Empty;
		}


		#endregion Methods

		#region Properties


		public T Value
		{
			get { return priValue; }
			set
			{
				// Setting an equal value reports nothing. With no owner or base, the value still
				// changes but nothing is reported.
				if( Equals( priValue, value ) )
					return;
				priValue = value;
				priOwner?.Base?.PropertyChangeTracker.Changed( priName );
			}
		}


		#endregion Properties


	}

}

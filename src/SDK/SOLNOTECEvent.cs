using System;

namespace SOLNOTEC.SDK
{
	//
	//  An event of the owner that the host can react to
	//
	public class SOLNOTECEvent
	{

		#region Variables


		private readonly ICPLLCOwner priOwner;
		private readonly string priName;
		private readonly string priLabel;


		#endregion Variables

		#region Constructors


		public SOLNOTECEvent( ICPLLCOwner owner, string name, string label, bool isUser )
		{
			priOwner = owner;
			priName = name;
			priLabel = label;
		}


		#endregion Constructors

		#region Methods


		//
		//  Raise the event to the host
		//
		public void Trigger() { priOwner.Entity.RaiseEvent( priName ); }

		//
		//  Remove an event of the owner by name; an unknown name is ignored
		//
		public static void Remove( ICPLLCOwner owner, string name ) { owner.Events.Remove( name ); }

		public override string ToString() { return priLabel; }


		#endregion Methods

		#region Properties


		public string Name { get { return priName; } }


		#endregion Properties


	}

}

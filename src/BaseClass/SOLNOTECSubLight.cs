/*
 * Holds the state of one sub-light of a light device as settable properties: whether it is
 * present, shown and on, whether it has a level and what that level is, plus a scale object. It
 * has no behaviour of its own.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;

namespace SOLNOTEC.BaseClass
{
	//
	//  A sub-light of a light device
	//
	public class SOLNOTECSubLight
	{

		#region Variables


		private bool priIsPresent = default( bool );
		/// <summary>
		/// Unlike the other flags, a new sub-light starts as shown.
		/// </summary>
		private bool priIsShown = true;
		private bool priHasLevel = default( bool );
		private bool priIsOn = default( bool );
		private double priLevel = default( Double );
		private SOLNOTECScale priScale = new SOLNOTECScale();

		#endregion Variables

		#region Properties


		public bool isPresent { get { return priIsPresent; } set { priIsPresent = value; } }
		public bool isShown { get { return priIsShown; } set { priIsShown = value; } }
		public bool hasLevel { get { return priHasLevel; } set { priHasLevel = value; } }
		public bool isOn { get { return priIsOn; } set { priIsOn = value; } }
		public double level { get { return priLevel; } set { priLevel = value; } }
		public SOLNOTECScale scale { get { return priScale; } set { priScale = value; } }

		#endregion Properties


	}

}

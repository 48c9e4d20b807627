using System;
using System.Collections.Generic;
using System.Linq;

namespace SOLNOTEC.SDK
{
	//
	//  The configuration items of an owner, and the values the host applied to them, as text
	//
	public class CPLLCSDKConfiguration
	{

		#region Variables


		private readonly List<Item> priItems = new List<Item>();
		private readonly Dictionary<string, string> priValues = new Dictionary<string, string>();


		#endregion Variables

		#region Methods


		public void clear() { lock( priItems ) priItems.Clear(); }

		public void addBoolean( string key, string label, string description, bool defaultValue, bool isRequired, bool isReadOnly ) { add( key, label, description, text( defaultValue ) ); }

		public void addString( string key, string label, string description, string defaultValue ) { add( key, label, description, defaultValue ?? string.Empty ); }

		void add( string key, string label, string description, string defaultValue )
		{
			lock( priItems )
			{
				priItems.RemoveAll( i => i.Key == key );
				priItems.Add( new Item { Key = key, Label = label, Description = description, Default = defaultValue } );
			}
		}

		//
		//  Store applied values; keys with no item are kept as well, so a later item finds its value
		//
		public void apply( IDictionary<string, string> values )
		{
			lock( priItems )
				foreach( var value in values ?? new Dictionary<string, string>() )
					priValues[value.Key] = value.Value ?? string.Empty;
		}

		//
		//  Keep a value as if the host had applied it, so a later retrieve reads it back
		//
		public void setBool( string key, bool value ) { apply( new Dictionary<string, string> { { key, text( value ) } } ); }

		static string text( bool value ) { return value ? "true" : "false"; }

		//
		//  The applied value, else the item's default, else empty
		//
		public string getString( string key )
		{
			lock( priItems )
			{
				if( priValues.TryGetValue( key, out var value ) )
					return value;
				return priItems.FirstOrDefault( i => i.Key == key )?.Default ?? string.Empty;
			}
		}

		public bool getBool( string key ) { return bool.TryParse( getString( key ).Trim(), out var value ) && value; }


		#endregion Methods

		#region Properties


		public List<Item> Items { get { lock( priItems ) return priItems.ToList(); } }


		#endregion Properties

		public class Item
		{
			public string Key { get; set; }
			public string Label { get; set; }
			public string Description { get; set; }
			public string Default { get; set; }
		}


	}

}

//
//  STAND-IN for the Crestron Home host SDK, which is not here: only the Crestron.* types and members
//  that the driver uses, plus what the host side needs to see property changes, definition changes
//  and triggered events. Empty namespaces satisfy the driver's using directives.
//
using System;
using System.Collections.Generic;

namespace Crestron.SimplSharp { }
namespace Crestron.SimplSharp.CrestronIO { }
namespace Crestron.DeviceDrivers.EntityModel { }
namespace Crestron.DeviceDrivers.SDK.EntityModel.Data { }

namespace Crestron.DeviceDrivers.EntityModel.Data
{
	//
	//  One value the host may offer for a property, such as an entry of a choice list
	//
	public class DriverEntityAvailableValue
	{
		public string Value { get; set; }

		public override string ToString() { return Value; }
	}
}

namespace Crestron.DeviceDrivers.SDK.EntityModel
{
	//
	//  Configuration values that the host applies, by key as text
	//
	public static class DelegateDataDrivenConfigurationController
	{
		public delegate void ApplyConfigurationItemValuesFunc( IDictionary<string, string> values );
	}

	//
	//  Reports property changes to the host, holding them back while a batch is open
	//
	public class PropertyChangeTracker
	{
		private readonly List<string> priPending = new List<string>();
		private int priDepth;

		//! Host side: the names of the properties that changed, once per change or once per batch
		public Action<IList<string>> onPropertiesChanged;

		public IDisposable StartBatchedUpdate( bool force )
		{
			lock( priPending )
				priDepth++;
			return new Batch( this );
		}

		public void Changed( string name )
		{
			List<string> report = null;
			lock( priPending )
			{
				if( !priPending.Contains( name ) )
					priPending.Add( name );
				if( priDepth == 0 )
					report = take();
			}
			if( report != null )
				onPropertiesChanged?.Invoke( report );
		}

		List<string> take()
		{
			var report = new List<string>( priPending );
			priPending.Clear();
			return report;
		}

		class Batch : IDisposable
		{
			private PropertyChangeTracker priTracker;

			public Batch( PropertyChangeTracker tracker ) { priTracker = tracker; }

			public void Dispose()
			{
				var tracker = priTracker;
				priTracker = null;
				if( tracker == null )
					return;
				List<string> report = null;
				lock( tracker.priPending )
					if( --tracker.priDepth == 0 && tracker.priPending.Count > 0 )
						report = tracker.take();
				if( report != null )
					tracker.onPropertiesChanged?.Invoke( report );
			}
		}
	}

	//
	//  The entity the host sees for one device
	//
	public class HostEntity
	{
		public PropertyChangeTracker PropertyChangeTracker { get; } = new PropertyChangeTracker();

		//! Host side: the entity's definition (its properties, actions or page) changed
		public Action onDefinitionChanged;
		//! Host side: an event of the entity was raised
		public Action<string> onEventRaised;

		public void RaiseDefinitionChangedEvent() { onDefinitionChanged?.Invoke(); }

		public void RaiseEvent( string name ) { onEventRaised?.Invoke( name ); }
	}
}

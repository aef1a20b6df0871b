/*
 * Base for one device behind a hub. Every command goes through TransactCommand, which sends it
 * through the shared HubController and passes any Status or Configuration reply to the overridable
 * Handle methods before returning the transaction. The public actions send their command and then
 * request CURRENT or CONFIG, so a subclass's handlers see the state after the change. The
 * time-to-live values are only offered to subclasses; nothing here reads them.
 */
namespace Jalrobex.PyxisG3
{
	using System.Globalization;

	using NodaTime;

	/// <summary>
	/// A device behind the hub, addressed by class and index; status and configuration replies
	/// to its commands go to the Handle methods.
	/// </summary>
	public abstract class DeviceBase
	{
		readonly HubController hub;

		protected DeviceBase(HubController hub, string deviceType, int deviceIndex)
		{
			this.hub = hub;
			Identifier = new DeviceIdentifier(deviceType, deviceIndex);
		}

		public DeviceIdentifier Identifier { get; private set; }

		protected Duration StatusTimeToLive
		{
			get { return Duration.FromMilliseconds(500); }
		}

		protected Duration ConfigurationTimeToLive
		{
			get { return Duration.FromSeconds(10); }
		}

		public abstract string Nickname { get; }

		public abstract int MaxPositionInSteps { get; }

		public abstract bool BacklashCompensationEnabled { get; }

		public abstract int BacklashCompensationSteps { get; }

		public abstract bool Homed { get; }

		protected virtual void HandleConfigurationResponse(DeviceTransaction transaction)
		{
		}

		protected virtual void HandleStatusResponse(DeviceTransaction transaction)
		{
		}

		protected void InvalidateStatus()
		{
			TransactCommand("CURRENT");
		}

		protected void InvalidateConfiguration()
		{
			TransactCommand("CONFIG");
		}

		protected DeviceTransaction TransactCommand(string command, int parameter)
		{
			return TransactCommand(command, Identifier, parameter.ToString(CultureInfo.InvariantCulture));
		}

		protected DeviceTransaction TransactCommand(string command, string parameter = null)
		{
			return TransactCommand(command, Identifier, parameter);
		}

		protected DeviceTransaction TransactCommand(string command, DeviceIdentifier device, string parameter)
		{
			var transaction = hub.Transact(device, command, parameter);

			// An Error reply never reaches this point because HubController.Transact throws for
			// it; any other reply type is returned without a handler call.
			if (transaction.ResponseType == ResponseType.Status)
				HandleStatusResponse(transaction);
			else if (transaction.ResponseType == ResponseType.Configuration)
				HandleConfigurationResponse(transaction);

			return transaction;
		}

		public void Home()
		{
			TransactCommand("DOHOME");
			// Follows up with CURRENT so the status handler runs with the device's state right
			// after the command.
			InvalidateStatus();
		}

		public void Halt()
		{
			TransactCommand("DOHALT");
			InvalidateStatus();
		}

		public void SetNickname(string nickname)
		{
			TransactCommand("SETNCK", nickname);
			InvalidateConfiguration();
		}

		public void SetBacklashCompensationSteps(int steps)
		{
			TransactCommand("SETBLS", steps);
			InvalidateConfiguration();
		}

		public void SetBacklashCompensationMode(bool enabled)
		{
			// The flag is sent as the parameter 1 or 0.
			TransactCommand("SETBLE", enabled.AsInteger());
			InvalidateConfiguration();
		}
	}
}

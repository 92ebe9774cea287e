/*
 * Register yields a DeliveryRegister whose token Deliver takes; the other members report received
 * data, failures, the user and connection status.
 */
using System;

namespace Dalnolia.Mobile.Plugin
{
	public interface ICommunicationService
	{
		DeliveryRegister Register();
		BinaryDinamicData Deliver(DeliveyToken token);
		void Receive(BinaryDinamicData data);
		void InformDeliveryFailure(Guid id, Exception ex);
		void RegisterUser(string userId);
		void UpdateConnectionStatus(bool connected);
	}
}

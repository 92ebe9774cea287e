/*
 * Refit calls to the chat web API that read alerts, read the messages for an idMotorista and post
 * a ListaDeChats body, each sending the token in the Authorization header.
 */
using System;
using System.Threading.Tasks;
using Dalnolia.Mobile.OpAssist.Shared;
using Refit;

namespace Dalnolia.Mobile.Chat
{
	[Headers("Content-Type: application/json")]
	public interface IApiRestfull
    {
		[Get("/mobile/api/ChatWeb/v1/AlertaMensagem")]
		Task<ApiDataResponse> GetAlertasAsync([Header("Authorization")]string token, [Header("X-App-Type")]string appType);

		/// <summary>
		/// The idMotorista argument fills the {idMotorista} route segment.
		/// </summary>
		[Get("/mobile/api/ChatWeb/v1/Mensagem/{idMotorista}")]
		Task<ListaDeChats> GetMensagensAsync(string idMotorista, [Header("Authorization")]string token, [Header("X-App-Type")]string appType);

		[Post("/mobile/api/ChatWeb/v1/Mensagem/")]
		Task<System.Net.HttpStatusCode> PostMensagemAsync([Header("Authorization")]string token, [Body]ListaDeChats chats);
    }
}

/*
 * Apple sign-in contract: async sign-in returning auth info, plus URL callback.
 */
using System.Threading.Tasks;
using ZaldeTra.Models;

namespace ZaldeTra.Interfaces
{
	public interface IAppleSignInService
	{
		bool Callback(string url);

		Task<AppleAuthInfo> SignInAsync();
	}
}

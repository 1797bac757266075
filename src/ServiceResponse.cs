/*
 * Carries a service call's outcome: a success flag with data, or a failure with a reason message
 * and default Data.
 */
namespace Quabenor.Outlook.AddIn
{
	internal class ServiceResponse<T>
	{
		public bool Success { get; private set; }
		public T Data { get; private set; }
		public string Message { get; private set; }

		// OK Reponse
		public ServiceResponse(bool success, T data)
		{
			this.Success = success;
			this.Data = data;
		}

		// Internal failure
		public ServiceResponse(string reason)
		{
			this.Success = false;
			this.Message = reason;
		}
	}
}

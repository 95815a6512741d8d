/// <summary>
/// Outcome of a platform store purchase. A result with no error that is neither cancelled nor
/// waiting on the store is a success.
/// </summary>
public class StorePurchaseResult {

	public StoreProduct storeProduct;
	public string ErrorMessage;
	public bool isCancelled;
	public bool isAsynchronous;

	public bool isError {
		get { return ErrorMessage != null; }
	}

	public bool isSuccess {
		get { return !isError && !isCancelled && !isAsynchronous; }
	}
}

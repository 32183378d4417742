using UniRx.Async;

/// <summary>
/// A desktop payment path: open the provider's page, wait for the outcome, then register the
/// subscription with the server.
/// </summary>
public interface IPayment
{
    UniTask StartPayment(string paymentUrl);

    /// <summary>
    /// A bool when the outcome is known.
    /// </summary>
    UniTask<object> UpdateTransaction();

    UniTask<PaymentInfo> Payment(object data);
}

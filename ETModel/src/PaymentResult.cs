/// <summary>
/// Serializable, with public fields, so Unity's serializer can read and write them.
/// </summary>
[System.Serializable]
public class PaymentResult {
    public uint error;
    /// 客户端生成并提交的订单号
    public string orderId;
    /// 苹果服务器返回的商品Id
    public string productId;
    /// 苹果服务器返回的交易号
    public string transactionId;
    /// Base64 encoded receipt data
    public string receipt;
    /// true means apple thinks it should be a sand box environment
    public bool isSandbox;
}

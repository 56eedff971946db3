/// <summary>
/// What a payment step adds to the pay score: a try counts 1, a purchase 10 plus its price.
/// </summary>
public enum PayScores
{
    TryToBuy = 1,
    Buy = 10
}

/// <summary>
/// Social login platforms, numbered as the login type the SDK bindings take.
/// </summary>
public enum SocialOperator
{
    QQ = 1,
    WeChat = 2
}

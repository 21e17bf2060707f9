namespace Evvezo.Utils
{
    /// <summary>
    /// Reward kinds; Ruby is the only member.
    /// </summary>
    public enum TypeReward
    {
        Ruby
    }
}

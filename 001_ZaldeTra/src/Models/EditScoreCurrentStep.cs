/*
 * Score editing steps, with implicit values 0 to 3 in declaration order.
 */
namespace ZaldeTra.Models
{
    public enum EditScoreCurrentStep
    {
        Score,
        Clubs,
        AddlStats,
        AddlPlayer
    }
}

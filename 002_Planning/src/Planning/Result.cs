/*
 * Pairs a list of plans with a feedback message, both settable after construction.
 */
using Dorvomex.Entities;

namespace Planning;

public class Result
{
    public List<Plan> Plans { get; set; }
    public string Feedback { get; set; }

    public Result(List<Plan> plans, string feedback)
    {
        Plans = plans;
        Feedback = feedback;
    }
}

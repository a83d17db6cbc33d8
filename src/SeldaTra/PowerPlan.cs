namespace torsaFen.SeldaTra
{
    /// <summary>One of the host's power plans, as IPowerManager lists and switches them.</summary>
    public class PowerPlan
    {
    }
}

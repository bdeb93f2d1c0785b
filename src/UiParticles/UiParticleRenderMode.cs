/*
 * Two-member enum: Billboard is 0, StreachedBillboard is 1.
 */
namespace UiParticles
{
    public enum UiParticleRenderMode
    {
        Billboard,
        StreachedBillboard
    }
}

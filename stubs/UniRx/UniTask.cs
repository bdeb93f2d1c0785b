// Replacement for UniRx.Async as far as src uses it: SafeArea.cs imports the namespace and uses nothing from it.
namespace UniRx.Async
{
    public readonly struct UniTask
    {
    }
}

/*
 * Declares predicate interfaces with one to four contravariant parameters, so an implementation
 * can report whether it handles the given arguments; IChildrenRenderer and IValueKeyPresenter
 * build on them.
 */
namespace Mono.Debugging.Autofac
{
    public interface IApplicable<in TParam>
    {
        bool IsApplicable(TParam param);
    }

    public interface IApplicable<in TParam1, in TParam2>
    {
        bool IsApplicable(TParam1 param, TParam2 param2);
    }

    public interface IApplicable<in TParam1, in TParam2, in TParam3>
    {
        bool IsApplicable(TParam1 param, TParam2 param2, TParam3 param3);
    }

    public interface IApplicable<in TParam1, in TParam2, in TParam3, in TParam4>
    {
        bool IsApplicable(TParam1 param, TParam2 param2, TParam3 param3, TParam4 param4);
    }
}

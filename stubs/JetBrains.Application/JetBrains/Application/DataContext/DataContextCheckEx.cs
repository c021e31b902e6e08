// Stands in for the host platform's check that a user action's context holds every value the action needs.
namespace JetBrains.Application.DataContext;

public static class DataContextCheckEx
{
  public static bool CheckAllNotNull<T1, T2>(this IDataContext context, DataConstant<T1> first, DataConstant<T2> second)
    where T1 : class where T2 : class =>
    context.GetData(first) != null && context.GetData(second) != null;
}

/*
 * Looks up a service by issue type. The constructor copies a dictionary into an array-backed
 * IssueTypeVector, so each lookup is a single array index.
 */
using System.Collections.Generic;
using DPA.Core.Model;
using JetBrains.Collections;

namespace DPA.Core.Assembler
{
  public class IssueTypeServiceLocator<T> : IIssueTypeServiceLocator<T>
  {
    private readonly IssueTypeVector<T> myServices;


    public IssueTypeServiceLocator(IDictionary<IssueType, T> services)
    {
      myServices = new IssueTypeVector<T>();

      foreach (var (issueType, service) in services)
        myServices[issueType] = service;
    }


    /// <summary>
    /// An issue type that was absent from the dictionary yields default(T).
    /// </summary>
    public T this[IssueType issueType] => myServices[issueType];
    public ICollection<T> AllServices => myServices.AllEntries;
  }
}

/*
 * QuerySpace takes an isDetail flag and returns a nullable DateTime, so callers must handle null.
 */
using System;

namespace SyreBex.Interface
{
    public interface IQuerySpace
    {
        DateTime? QuerySpace(bool isDetail);
    }
}

/*
 * Callback that receives a result, whether it is final, and any exception.
 */
using System;

namespace com.priroza.udpconfigc.Services
{
    public delegate void AsyncCallback<T>(T result, bool isFinalResult, Exception exception);
}

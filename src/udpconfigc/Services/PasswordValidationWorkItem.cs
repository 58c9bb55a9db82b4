/*
 * Checks a password by sending it in the params of a getVersion JSON-RPC call to the device with
 * the given serial. The password is JSON-escaped, so p"w goes out as {"password":"p\"w"}.
 */
using System;
using System.Collections.Generic;

namespace com.priroza.udpconfigc.Services
{
    public class PasswordValidationWorkItem : JRpcWorkItem<IPasswordValidationModel>
    {
        readonly string password;

        public PasswordValidationWorkItem(string serial, string password, AsyncCallback<IPasswordValidationModel> callback, bool useSynchronizationContext)
           : base(serial, callback, String.Format("validate password on {0}", serial), useSynchronizationContext)
        {
            this.password = password;
        }

        protected override string JRpcRequestParams()
        {
            return String.Format(
                "{{\"password\":{0}}}",
                JsonString(this.password));
        }

        protected override string JRpcMethod()
        {
            return "getVersion";
        }

        /// <summary>
        /// Any reply without an error counts as valid; an error reply is thrown as JRpcError by the
        /// base before this point.
        /// </summary>
        protected override IPasswordValidationModel ParseJRpcResult(IDictionary<string, object> result)
        {
            return new PasswordValidationModel(true, "");
        }
    }
}

/*
 * Callback that receives a ServiceHost so it can be initialized.
 */
using System.ServiceModel;

namespace VALRELIO.Runtime.Common.ServiceModel
{
    public delegate void ServiceHostInitializeCallback(ServiceHost svcHost);
}

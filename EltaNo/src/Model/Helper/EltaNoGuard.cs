using System;

namespace EltaNo.Model.Helper
{
    public static class EltaNoGuard
    {
        public static void ThrowIfNull(object value, string name)
        {
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }
        }
    }
}

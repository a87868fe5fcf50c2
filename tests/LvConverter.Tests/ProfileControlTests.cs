using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace LvConverter.Tests
{
    /// <summary>
    /// WPF does not run under Mono, so the window can't be shown here; a binding that names a
    /// member the profile lacks fails silently at run time, so each path is resolved against
    /// OptionsProfile, the control's DataContext.
    /// </summary>
    public class ProfileControlTests
    {
        [Fact]
        public void EveryBindingOfTheProfileControlNamesAMemberOfTheProfile()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "LvConverter.csproj")))
                root = Path.GetDirectoryName(root);
            string xaml = File.ReadAllText(Path.Combine(root, "src", "OptionPageContent", "ProfileControl.xaml"));

            var bindings = Regex.Matches(xaml, @"\{Binding (?:Path=)?([\w.]+)");
            Assert.NotEmpty(bindings);
            foreach (Match binding in bindings)
            {
                Type type = typeof(OptionsProfile);
                foreach (string member in binding.Groups[1].Value.Split('.'))
                {
                    var property = type.GetProperty(member);
                    Assert.True(property != null && property.CanWrite, binding.Groups[1].Value);
                    type = property.PropertyType;
                }
            }
        }
    }
}

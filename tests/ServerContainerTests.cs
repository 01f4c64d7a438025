using System.IO;
using Autofac;
using DilatometerOptionController;
using QuantumDesign.QDInstrument;
using Xunit;

namespace Dilatometer.Tests
{
    public class ServerContainerTests
    {
        /// <summary>
        /// The server's container, built as Program.Main builds it from the real and from the
        /// simulation module, gives the controller on a root with the folders it needs.
        /// </summary>
        [Fact]
        public void BothModulesResolveTheController()
        {
            var root = Programs.NewWorkDir();
            foreach (var dir in new[] { "System", "Standards", "Calibrations/Cells", "Calibrations/Probes" })
                Directory.CreateDirectory(Path.Combine(root, dir));
            var system = Path.Combine(root, "System");
            var type = QDInstrumentBase.QDInstrumentType.UserDefinedDIM;
            foreach (var module in new Module[] { new DOCSimModule(system, type), new DOCModule(system, type) })
            {
                var builder = new ContainerBuilder();
                builder.RegisterModule(module);
                using (var container = builder.Build())
                using (var scope = container.BeginLifetimeScope())
                    Assert.IsType<OptionController>(scope.Resolve<IOptionController>());
            }
        }
    }
}

// Namespaces (own and of the framework) that files import but take no type from. A
// using directive of a namespace that does not exist does not compile, so they are declared here, empty.

namespace Lorvino.Pitch.Interfaces.Platform { }                 // Utils/App/PitchAppBootstrapper.cs
namespace Lorvino.Pitch.Models.Coeditor { }                     // Utils/PitchDialogDisplayer.cs
namespace Lorvino.Pitch.Models.Entities { }                     // Utils/Cef/PitchMediaResourceLoader.cs
namespace Lorvino.Pitch.Modules.PluginSystem.Interfaces { }     // Utils/Cef/ServiceProviders/MediaUploadProvider.cs
namespace Lorvino.Pitch.UserControls { }                        // Views/LorvinoListView.xaml.cs
namespace Lorvino.Pitch.Utils.File.Factories { }                // Utils/App/PitchAppBootstrapper.cs
namespace Lorvino.Pitch.Utils.Helper { }                        // Utils/Cef/ServiceProviders/ClientKeyValueStore.cs
namespace Lorvino.Pitch.Utils.Pdom { }                          // Utils/IO/PitchPortableFileCreator.cs
namespace Lorvino.Pitch.Utils.Platform { }                      // Utils/App/PitchAppBootstrapper.cs
namespace Lorvino.Pitch.Utils.UI.JavascriptCallProcessors { }   // ViewModels/PitchEditorViewModel.cs
namespace Lorvino.Pitch.ViewModels.AccountManagement { }        // Utils/PitchDialogDisplayer.cs
namespace Lorvino.Pitch.ViewModels.Menu { }                     // Interfaces/Menu/IPitchMenu.cs

namespace JalleRio.Windows.Common.App { }
namespace JalleRio.Windows.Common.Core.Entity { }
namespace JalleRio.Windows.Common.Domain.DataModels { }
namespace JalleRio.Windows.Common.Models.Editing { }
namespace JalleRio.Windows.Common.Services.Utils { }
namespace JalleRio.Windows.Common.Tasks { }
namespace JalleRio.Windows.Common.Utils.Models { }
namespace JalleRio.Windows.Core.Helpers { }
namespace JalleRio.Windows.Core.Models.Accounts { }
namespace JalleRio.Windows.Core.Models.Logging { }
namespace JalleRio.Windows.Core.Models.User { }
namespace JalleRio.Windows.Core.Utilities.Logger { }
namespace JalleRio.Windows.Core.Utils.Exceptions { }
namespace JalleRio.Windows.Core.ViewModels.LorvinoCard { }
namespace JalleRio.Windows.Core.ViewModels.Models { }
namespace JalleRio.Windows.Desktop.Base.Models.LogFields.Mappers { }
namespace JalleRio.Windows.Desktop.Extensions { }
namespace JalleRio.Windows.Desktop.Models { }
namespace JalleRio.Windows.Desktop.UserControls.Menus { }
namespace JalleRio.Windows.Desktop.Utils.Behaviors { }
namespace JalleRio.Windows.Desktop.Utils.CEF.SmartResourceLoader.Context { }

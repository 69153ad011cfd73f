// Namespaces that first-commit files import but take no type from. A using directive of a
// namespace that does not exist does not compile, so they are declared here, empty.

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

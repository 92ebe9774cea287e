using Dalnolia.Mobile.Bus.Bus;
using Dalnolia.Mobile.Bus.Droid;
using Dalnolia.Mobile.Chat;
using Dalnolia.Mobile.OpAssist.Shared;
using Xamarin.Forms;

// Joins the renderers and effects of this head to Xamarin.Forms. The shared RoutingEffects resolve
// "Xamarin.LabelLineEffect" and "Xamarin.LabelUpperEffect".
[assembly: ResolutionGroupName("Xamarin")]
[assembly: ExportEffect(typeof(LabelLineEffect), "LabelLineEffect")]
[assembly: ExportEffect(typeof(LabelUpperEffect), "LabelUpperEffect")]
[assembly: ExportRenderer(typeof(OpAssistEntry), typeof(BusEntryRenderer))]
[assembly: ExportRenderer(typeof(EntryMessage), typeof(ChatEntryMessageRenderer))]
[assembly: ExportRenderer(typeof(HyperlinkLabel), typeof(HyperlinkLabelRenderer))]
[assembly: ExportRenderer(typeof(ContentPage), typeof(OpAssistPageRenderer))]
[assembly: ExportRenderer(typeof(TabbedPage), typeof(OpAssistTabbedPageRenderer))]
[assembly: ExportRenderer(typeof(NavigationPage), typeof(TransitionNavigationPageRenderer))]
[assembly: ExportRenderer(typeof(Button), typeof(BusButtonRenderer))]

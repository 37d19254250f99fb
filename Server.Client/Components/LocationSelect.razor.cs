/*
 * Renders a select of Location values grouped by their parent location, with one group per
 * LocationsByParent entry. Each group has a subheader for the parent and one selectable item per
 * child location. Value and ValueChanged form a two-way binding pair. RenderLocationGroups writes
 * this structure into a render tree and gets the header and item content from GroupHeaderContent
 * and LocationItemContent.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudExtensions;
using Shared.Common.Entities;

namespace Server.Client.Components;

public partial class LocationSelect : ComponentBase {
    [Parameter]
    public Location Value { get; set; }

    [Parameter]
    public EventCallback<Location> ValueChanged { get; set; }

    [Parameter]
    public Dictionary<Location, List<Location>>? LocationsByParent { get; set; }

    [Parameter]
    public bool Modal { get; set; }

    [Parameter]
    public bool Dense { get; set; }

    [Parameter]
    public bool Disabled { get; set; }

    [Parameter]
    public bool StickyGroups { get; set; }
    private MudSelectExtended<Location> _select;

    private void RenderLocationGroups(RenderTreeBuilder builder) {
        // A null dictionary renders no groups at all.
        if (LocationsByParent != null) {
            foreach (var (parentLocation, locations) in LocationsByParent) {
                // Each group gets its own variable captured by the lambda, so the header fragment
                // is built once even if ChildContent runs again.
                RenderFragment? headerContent = null;
                // The sequence numbers are fixed literals, so the diff matches the same components
                // across renders and loop iterations.
                builder.OpenComponent<MudSelectItemGroupExtended<Location>>(10);
                builder.AddComponentParameter(11, "Sticky", StickyGroups);
                builder.AddAttribute(13, "ChildContent", (RenderFragment)(groupBuilder => {
                    groupBuilder.OpenComponent<MudListSubheaderExtended<Location>>(14);
                    groupBuilder.AddComponentParameter(15, "Sticky", StickyGroups);
                    groupBuilder.AddAttribute(16, "ChildContent", headerContent ??= GroupHeaderContent(parentLocation));
                    groupBuilder.CloseComponent();
                    // Items appear in list order, and groups appear in the order the dictionary
                    // enumerates them.
                    foreach (var location in locations) {
                        groupBuilder.OpenComponent<MudSelectItemExtended<Location>>(18);
                        groupBuilder.AddComponentParameter(19, "Value", location);
                        groupBuilder.AddAttribute(20, "ChildContent", LocationItemContent(location));
                        groupBuilder.CloseComponent();
                    }
                }));
                builder.CloseComponent();
            }
        }
    }
}

// Stands in for CodeBeam's MudBlazor extensions (MudExtensions), built on MudBlazor, for this project.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace MudExtensions;

/// <summary>
/// A <see cref="MudSelect{T}"/> wrapper. Any other attribute (e.g. Modal, whose default comes from MudBlazor's
/// PopoverOptions, or Class/Style) is passed on to the MudSelect unchanged.
/// </summary>
public class MudSelectExtended<T> : ComponentBase
{
    [Parameter] public T? Value { get; set; }
    [Parameter] public EventCallback<T?> ValueChanged { get; set; }
    [Parameter] public string? Label { get; set; }
    [Parameter] public bool Dense { get; set; }
    [Parameter] public bool Disabled { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }
    [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object>? Attributes { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudSelect<T>>(0);
        builder.AddMultipleAttributes(1, Attributes);
        builder.AddComponentParameter(2, nameof(MudSelect<T>.Value), Value);
        builder.AddComponentParameter(3, nameof(MudSelect<T>.ValueChanged), ValueChanged);
        builder.AddComponentParameter(4, nameof(MudSelect<T>.Label), Label);
        builder.AddComponentParameter(5, nameof(MudSelect<T>.Dense), Dense);
        builder.AddComponentParameter(6, nameof(MudSelect<T>.Disabled), Disabled);
        builder.AddComponentParameter(8, nameof(MudSelect<T>.ChildContent), ChildContent);
        builder.CloseComponent();
    }
}

/// <summary>A selectable item; renders a <see cref="MudSelectItem{T}"/>.</summary>
public class MudSelectItemExtended<T> : ComponentBase
{
    [Parameter] public T? Value { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudSelectItem<T>>(0);
        builder.AddComponentParameter(1, nameof(MudSelectItem<T>.Value), Value);
        builder.AddComponentParameter(2, nameof(MudSelectItem<T>.ChildContent), ChildContent);
        builder.CloseComponent();
    }
}

/// <summary>
/// A group of items: its ChildContent (a subheader and the items) as siblings in the list. Sticky belongs to
/// the group's own header, which callers leave empty, so it changes nothing here.
/// </summary>
public class MudSelectItemGroupExtended<T> : ComponentBase
{
    [Parameter] public bool Sticky { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddContent(0, ChildContent);
    }
}

/// <summary>A non-selectable subheader inside the select's list.</summary>
public class MudListSubheaderExtended<T> : ComponentBase
{
    [Parameter] public bool Sticky { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }

    /// <summary>Set by the select while it renders its items only to learn them (outside the open list).</summary>
    [CascadingParameter(Name = "HideContent")] public bool HideContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (HideContent)
        {
            return;
        }

        builder.OpenComponent<MudListSubheader>(0);
        builder.AddComponentParameter(1, nameof(MudListSubheader.Class), Sticky ? "mud-list-subheader-sticky" : null);
        builder.AddComponentParameter(2, nameof(MudListSubheader.ChildContent), ChildContent);
        builder.CloseComponent();
    }
}

// Stand-in for the host UI library's animated grid column (Kies.UI.Controls): a GridLength animation and a column that reports its end.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Kies.UI.Controls
{
    public class ColumnDefinitionAnimation : AnimationTimeline
    {
        public static readonly DependencyProperty FromProperty = DependencyProperty.Register("From", typeof(GridLength), typeof(ColumnDefinitionAnimation));

        public static readonly DependencyProperty ToProperty = DependencyProperty.Register("To", typeof(GridLength), typeof(ColumnDefinitionAnimation));

        public GridLength From
        {
            get { return (GridLength)GetValue(FromProperty); }
            set { SetValue(FromProperty, value); }
        }

        public GridLength To
        {
            get { return (GridLength)GetValue(ToProperty); }
            set { SetValue(ToProperty, value); }
        }

        public override Type TargetPropertyType
        {
            get { return typeof(GridLength); }
        }

        protected override Freezable CreateInstanceCore()
        {
            return new ColumnDefinitionAnimation();
        }

        public override object GetCurrentValue(object defaultOriginValue, object defaultDestinationValue, AnimationClock animationClock)
        {
            double progress = animationClock.CurrentProgress.Value;
            return new GridLength(From.Value + (To.Value - From.Value) * progress, GridUnitType.Pixel);
        }
    }

    /// <summary>
    /// Setting IsAnimationCompleted to true runs AnimationCompletedCommand with the column's Width.
    /// </summary>
    public class AnimationSupportColumnDefinition : ColumnDefinition
    {
        public static readonly DependencyProperty AnimationCompletedCommandProperty = DependencyProperty.Register("AnimationCompletedCommand",
            typeof(ICommand), typeof(AnimationSupportColumnDefinition));

        private bool _isAnimationCompleted = true;

        public ICommand AnimationCompletedCommand
        {
            get { return (ICommand)GetValue(AnimationCompletedCommandProperty); }
            set { SetValue(AnimationCompletedCommandProperty, value); }
        }

        public bool IsAnimationCompleted
        {
            get { return _isAnimationCompleted; }
            set
            {
                _isAnimationCompleted = value;
                if (value && AnimationCompletedCommand != null)
                {
                    AnimationCompletedCommand.Execute(Width);
                }
            }
        }
    }
}

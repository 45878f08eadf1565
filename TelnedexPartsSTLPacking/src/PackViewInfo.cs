using System;
using System.Linq;
using System.Windows.Media.Media3D;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;


namespace Telnedex.Parts.STLPacking
{
    public class PackViewInfo : System.ComponentModel.INotifyPropertyChanged
    {
        BuildEnvelope buildEnvelope = null;

        #region INotifyPropertyChanged
        const string LightsPropertyName = "Lights";
        const string RotateViewXPropertyName = "RotateViewX";
        const string RotateViewYPropertyName = "RotateViewY";
        const string RotateViewZPropertyName = "RotateViewZ";

        AxisAngleRotation3D axisRotViewX, axisRotViewY, axisRotViewZ;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// propName should match a property name so bindings refresh.
        /// </summary>
        protected void RaisePropertyChanged(string propName)
        {
            OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(propName));
        }


        protected void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, e);
            }
        }
        #endregion

        #region Properties

        public BuildEnvelope BuildEnvelope
        {
            get { return buildEnvelope; }
            set
            {
                if (value != buildEnvelope)
                {
                    buildEnvelope = value;

                    // A null value would fail here when the dimensions are read.
                    InitializeLighting(buildEnvelope);

                    RaisePropertyChanged(LightsPropertyName);
                }
            }
        }

        /// <summary>
        /// Lights are set with respect to the envelope.
        /// </summary>
        public Model3D Lights { get; protected set; }

        public Transform3DGroup TransGroupRotateView { get; protected set; }

        public double RotateViewX
        {
            get { return axisRotViewX.Angle; }
            set
            {
                // The setter raises PropertyChanged only when the angle actually changes, so
                // two-way bindings don't echo back.
                if (axisRotViewX.Angle != value)
                {
                    axisRotViewX.Angle = value;
                    RaisePropertyChanged(RotateViewXPropertyName);
                }
            }
        }

        public double RotateViewY
        {
            get { return axisRotViewY.Angle; }
            set
            {
                if (axisRotViewY.Angle != value)
                {
                    axisRotViewY.Angle = value;
                    RaisePropertyChanged(RotateViewYPropertyName);
                }
            }
        }

        public double RotateViewZ
        {
            get { return axisRotViewZ.Angle; }
            set
            {
                if (axisRotViewZ.Angle != value)
                {
                    axisRotViewZ.Angle = value;
                    RaisePropertyChanged(RotateViewZPropertyName);
                }
            }
        }


        #endregion

        #region Constructor

        public PackViewInfo(BuildEnvelope benv)
        {
            InitializeTransforms();
            buildEnvelope = benv;
            // benv must be non-null because its dimensions are read directly.
            InitializeLighting(benv);
        }

        #endregion


        void InitializeLighting(BuildEnvelope benv)
        {
            //  setup a white light shining down from above and a dimmer grey fill light from behind.
            //  The scale factors adjust for the size of the build envelope.

            SpotLight light1 = new SpotLight(Colors.White, new Point3D(10 * (benv.Width / 5), 20 * (benv.Height / 5), 10 * (benv.Depth / 5)), new Vector3D(-7.5 * (benv.Width / 5), -17.5 * (benv.Height / 5), -12.5 * (benv.Depth / 5)), 90, 180);
            // Positions and directions scale with each dimension divided by 5. For a 200-wide
            // envelope, light1 sits at x = 400.
            SpotLight light2 = new SpotLight(Color.FromArgb(0xff, 0x77, 0x77, 0x77), new Point3D(-5 * (benv.Width / 5), 4 * (benv.Height / 5), -20 * (benv.Depth / 5)), new Vector3D(7.5 * (benv.Width / 5), -1.5 * (benv.Height / 5), 17.5 * (benv.Depth / 5)), 90, 180);

            Model3DGroup lights = new Model3DGroup();
            lights.Children.Add(light1);
            lights.Children.Add(light2);

            this.Lights = lights;
        }


        /// <summary>
        /// Sets up the RotateView transform with axis-rotation objects that we can set at will for visual spin
        /// </summary>
        void InitializeTransforms()
        {
            //  Declare and Setup our transform-rotation objects
            //  These enable us to set the X, Y and Z angle properties to get a open SCAD style rotated view
            //  of our printed part and then apply it within our transform group. They are also twoway
            //  bindable..
            axisRotViewX = new AxisAngleRotation3D(new Vector3D(1, 0, 0), 0);
            axisRotViewY = new AxisAngleRotation3D(new Vector3D(0, 1, 0), 0);
            axisRotViewZ = new AxisAngleRotation3D(new Vector3D(0, 0, 1), 0);

            //  Next make a TransformGroup with these rotation elements in sequence...
            this.TransGroupRotateView = new Transform3DGroup();
            // Children apply in the order added, so X rotates first, then Y, then Z. Changing this
            // order changes the resulting view.
            TransGroupRotateView.Children.Add(new RotateTransform3D(axisRotViewX));
            TransGroupRotateView.Children.Add(new RotateTransform3D(axisRotViewY));
            TransGroupRotateView.Children.Add(new RotateTransform3D(axisRotViewZ));

        }

        #region Fly Around Methods

        double originalRotateY;
        DoubleAnimation animFlyaround;
        bool flyaroundContinuous;

        public void FlyAround(bool continuous)
        {
            flyaroundContinuous = continuous;
            InitiateFlyaround();
        }

        public void ResetViewAngles()
        {
            this.RotateViewX = 0;
            this.RotateViewY = 0;
            this.RotateViewZ = 0;
        }

        /// <summary>
        /// Most of the time it will just complete the flyaround, but in case the user clicks stop we can abort<br />
        /// right here.
        /// </summary>
        public void StopFlyAround()
        {
            if (animFlyaround != null) //  If we're currently doing an animation - stop it and keep the current angle...
            {
                // While animating, the Angle getter returns the animated value, not the base
                // value.
                double final = RotateViewY; //  This is where we are right now...

                // Unhooked before the clear so a continuous flyaround is not restarted by this
                // stop.
                animFlyaround.Completed -= animFlyaround_Completed;
                // Clearing the animation drops Angle back to its base value, so the live angle
                // read above is written back after this to keep the view where it stopped.
                axisRotViewY.BeginAnimation(AxisAngleRotation3D.AngleProperty, null);
                RotateViewY = final;
                animFlyaround = null;
            }
        }

        void InitiateFlyaround()
        {
            // Each full turn takes 6000 ms, which is 6 seconds.
            Duration d = new Duration(new TimeSpan(0, 0, 0, 0, 6000));
            originalRotateY = RotateViewY;
            double final = originalRotateY - 360;

            // FillBehavior.Stop returns Angle to its base value after the run, and the Completed
            // handler then sets the starting angle again. One full turn from 30 ends at -330,
            // which looks the same.
            animFlyaround = new DoubleAnimation(final, d, FillBehavior.Stop);
            animFlyaround.Completed += animFlyaround_Completed;

            axisRotViewY.BeginAnimation(AxisAngleRotation3D.AngleProperty, animFlyaround);
        }
        #endregion Fly Around Methods
        /// <summary>
        /// All three rotations share this centre, so the spin pivots about one point.
        /// </summary>
        public void ResetRotateViewCenter(Point3D newCenter)
        {
            if (TransGroupRotateView != null)
            {
                foreach (var tr in TransGroupRotateView.Children)
                {
                    RotateTransform3D rt = tr as RotateTransform3D;

                    if (rt != null)
                    {
                        rt.CenterX = newCenter.X;
                        rt.CenterY = newCenter.Y;
                        rt.CenterZ = newCenter.Z;
                    }
                }
            }
        }

        void animFlyaround_Completed(object sender, EventArgs e)
        {
            // Because of FillBehavior.Stop, the end value is not held. This puts the view back at
            // the starting angle before the next turn begins.
            RotateViewY = originalRotateY;
            if (flyaroundContinuous)
            {
                InitiateFlyaround();
            }
        }


    }
}

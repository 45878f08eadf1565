/*
 * Builds a static registry of physical dimensions, once and on first use. Each dimension is keyed
 * by a DimensionTypes value and described by a name, a symbol string, nine exponents over the base
 * quantities listed in DimensionExponents, and a collection of named units. The static constructor
 * creates the empty DimensionCollection and then fills it through Initialize, so every read of
 * UnitTable.Dimensions sees the full table. Each unit entry gives a name, a multiplier to the
 * dimension's base unit and an offset. A trailing true appears on the first, factor-1 entry of
 * each collection, and on two spellings in Volume. UnitSystems, DimensionExponents and
 * DimensionTypes are the enumerations the table and its callers key on.
 */
namespace Telnedex.Units {
	
	/// <summary>
    /// A table of generic units consistent with the units described in "Identification and representation of physical quantities in 
	/// physical sciences and technology of metrological activity", published by Russian Collegium of Metrology
	/// </summary>
	/// <remarks>There are some inconsistencies with the tables in the definition of angle and some force/pressure in the 
	/// GOST R 8.417–2002 and 8.417–2009 for no apparent reason.  This table uses the values from GOST R 8.417–2009.</remarks>
    public static class UnitTable {
		
		#region Property declarations
		/// <summary>
		/// Dimensions that are stored in this table and correspond to the values in Dimension types.
		/// </summary>
        public static DimensionCollection Dimensions { get; private set; }
        #endregion
		
		#region Constructors
        /// <summary>
        /// Dimensions must be assigned before Initialize runs, because Initialize calls Add on it;
        /// reversing the two statements would call Add on a null property. The runtime runs a
        /// static constructor once, before the first access to any static member of UnitTable, so
        /// callers need no setup call.
        /// </summary>
        static UnitTable() { Dimensions = new DimensionCollection(); Initialize(); }
		#endregion

		#region Private methods        
        /// <summary>
        /// Add units to unit table based on GOST standards
        /// </summary>
		/// <remarks>
		/// Sources:
		/// Рекомендации по межгосударственной стандартизации РМГ 29-99. ГСИ. Метрология. Основные термины и определения
		/// (http://vsegost.com/Catalog/67/67340.shtml)
		/// 
		/// Recommendations RMG 29-99 - State System of Measuring Uniformity (GSI). Metrology (basic terms and determinations)
		/// 26.06.2002 No237-cт Interstate standard GOST 8.417–2002 - State System of Measuring Uniformity (GSI). Units of 
		/// conversions (http://vsegost.com/Catalog/17/17276.shtml)
		/// </remarks>
		private static void Initialize() {
            // This is π/180 rounded to nine decimals and is used by the deg entry: 180 deg maps to
            // 180 × 0.017453293 ≈ 3.14159274 rad.
            const double DegreeToRadian = 0.017453293;

            // Exponent arguments follow DimensionExponents order (m, s, kg, A, K, cd, mol, rad,
            // sr), so Length is m^1. Each factor is the size of one unit in metres: 1 ft = 0.3048
            // m and 1 mile = 1609.344 m. Aliases of one unit, such as ft, foot and feet, repeat
            // the same factor.
            Dimensions.Add(DimensionTypes.Length, new Dimension("Length", "m", 
                1, 0, 0, 0, 0, 0, 0, 0, 0, 
                new UnitCollection {                                                    // Base units: m
                    { "m",                  1,                  0,  true  },   
                    { "mm",                 1e-3,               0           },      
                    { "millimeters",        1e-3,               0           },      
                    { "cm",                 1e-2,               0           },              
                    { "um",                 1e-6,               0           },               
                    { "km",                 1e3,                0           },        
                    { "ft",                 3.0480E-01,         0           },        
                    { "foot",               3.0480E-01,         0           },        
                    { "feet",               3.0480E-01,         0           },          
                    { "mi",                 1.6093440E+3,       0           },          
                    { "mile",               1.6093440E+3,       0           },          
                    { "in",                 2.5400E-02,         0           },        
                    { "inch",               2.5400E-02,         0           },        
                    { "inches",             2.5400E-02,         0           },        
                    { "rod",                5.02921E+0 ,        0           },         
                    { "chain",              2.0116840E+1,       0           },         
                    { "yard",               9.1440E-01,         0           },        
                    { "yd",                 9.1440E-01,         0           }        
                }
            ));
            // Most factors are squares of the length factors: ft^2 is 0.3048² = 0.09290304 and
            // mi^2 is 1609.344² = 2589988.110336. The sq forms repeat the ^2 forms, and a hectare
            // is 100 m × 100 m = 10000 m^2.
            Dimensions.Add(DimensionTypes.Area, new Dimension("Area", "m^2", 
                2, 0, 0, 0, 0, 0, 0, 0, 0, 
                new UnitCollection {                                                    // Base units: m^2
                    { "m^2",                1,                  0,  true  },   
                    { "mm^2",               0.000001,           0           },      
                    { "cm^2",               0.0001,             0           },              
                    { "in^2",               0.00064516004,      0           },      
                    { "sq in",              0.00064516004,      0           },              
                    { "ft^2",               0.09290304,         0           },        
                    { "sq ft",              0.09290304,         0           },      
                    { "yd^2",               0.83612739237,      0           },         
                    { "sq yd",              0.83612739237,      0           },         
                    { "mi^2",               2589988.110336,     0           },        
                    { "sq mi",              2589988.110336,     0           },        
                    { "ac",                 4046.873,           0           },        
                    { "acre",               4046.873,           0           },        
                    { "ha",                 10000.0,            0           },        
                    { "hectare",            10000.0,            0           }         
                }
            ));
            // Both the caret and the superscript spelling of m^3 carry the trailing true, while
            // other dimensions set it on only their first entry. Cubic factors follow from the
            // lengths, e.g. ft^3 = 0.3048³ = 0.028316846592 and yd^3 = 0.9144³ = 0.764554857984,
            // and a litre is 0.001 m^3.
            Dimensions.Add(DimensionTypes.Volume, new Dimension("Volume", "m^3", 3, 0, 0, 0, 0, 0, 0, 0, 0,
                new UnitCollection {                                                    // Base units: m^3
                    { "m^3",                    1,                  0,  true  },      
                    { "m³",                     1,                  0,  true  },      
                    { "mm^3",                   1e-9,               0           },    
                    { "mm³",                    1e-9,               0           },    
                    { "cm^3",                   0.000001,           0           },                  
                    { "cm³",                    0.000001,           0           },                  
                    { "in^3",                   0.000016387064,     0           },          
                    { "cu in",                  0.000016387064,     0           },          
                    { "in³",                    0.000016387064,     0           },          
                    { "ft^3",                   0.028316846592,     0           },            
                    { "cu ft",                  0.028316846592,     0           },            
                    { "ft³",                    0.028316846592,     0           },            
                    { "yd^3",                   0.764554857984,     0           },            
                    { "cu yd",                  0.764554857984,     0           },            
                    { "yd³",                    0.764554857984,     0           },            
                    { "l",                      0.001,              0           },            
                    { "litre",                  0.001,              0           },            
                    { "US gal",                 0.003785412,        0           },            
                    { "UK gal",                 0.004546,           0           }             
                }
            ));
            // The third exponent position is kg, so Mass is 0, 0, 1. Factors give kilograms per
            // unit: 1 lb = 0.4536 kg and a tonne = 1000 kg.
            Dimensions.Add(DimensionTypes.Mass, new Dimension("Mass", "kg", 
                0, 0, 1, 0, 0, 0, 0, 0, 0, 
                new UnitCollection {                                                    // Base units: kg
                    { "kg",                 1,                  0,  true  },      
                    { "gram",               0.001,              0           },            
                    { "oz",                 0.02835,            0           },          
                    { "lb",                 0.4536,             0           },          
                    { "lbs",                0.4536,             0           },          
                    { "pounds",             0.4536,             0           },            
                    { "metric ton",         1000,               0           },            
                    { "tonne",              1000,               0           },            
                    { "LT",                 1016.0469088,       0           },            
                    { "long ton",           1016.0469088,       0           }             
                }    
            ));
            // The second exponent position is seconds, so -1 gives s^-1; the factor-1 entry is
            // named Hz rather than the symbol string 1/s.
            Dimensions.Add(DimensionTypes.Frequency, new Dimension("Frequency", "1/s", 0, -1, 0, 0, 0, 0, 0, 0, 0, 
                new UnitCollection {                                                    // Base units: s^{-1}
                    { "Hz",                 1,                  0,  true  },      
                    { "kHz",              1000,                0           }             
                }    
            ));
            // Exponents 1, -2, 1 give m·kg/s², the newton. kgf uses standard gravity, 9.80665
            // m/s², the same figure used for g in Acceleration and for kgf-m and kgf/m^2.
            Dimensions.Add(DimensionTypes.Force, new Dimension("Force", "kgm/s^2", 1, -2, 1, 0, 0, 0, 0, 0, 0, 
                new UnitCollection {                                                    // Base units: kg * (m / (s * s))
                    { "N",                          1,               0,  true  },        
                    { "daN",                        10,              0           },       
                    { "dyn",                        1.0E-5,          0           },               
                    { "lbf",                        4.448,           0           },         
                    { "kgf",                        9.80665,         0           },           
                    { "mN",                         1.0E-3,          0           },            
                    { "cN",                         1.0E-2,          0           },            
                    { "pdl",                        1.38255E-1,      0           }             
                }    
            ));
            // Torque has the same exponents as Energy (2, -2, 1) but is added under its own
            // DimensionTypes key. kgf-m reuses 9.80665 as one kilogram-force times one metre.
            Dimensions.Add(DimensionTypes.Torque, new Dimension("Torque", "kgm^2/s^2", 2, -2, 1, 0, 0, 0, 0, 0, 0, 
                new UnitCollection {                                                    // Base units: kg * m * m / (s * s )
                    { "Nm",                 1,                  0, true  },       
                    { "lb-ft",              1.356,              0           },         
                    { "kgf-m",              9.80665,            0           },              
                    { "lbf-in",             1.129792E-1,        0           }              
                } 
            ));
            // Exponents -1, -2, 1 give kg/(m·s²). N/m^2 repeats Pa with factor 1 but without the
            // trailing true, and 1 bar = 100000 Pa.
            Dimensions.Add(DimensionTypes.Pressure, new Dimension("Pressure", "kg/ms^2", -1, -2, 1, 0, 0, 0, 0, 0, 0,
                new UnitCollection {                                                    // Base units: kg / ( m * s * s )
                    { "Pa",                 1,                  0,  true  },      
                    { "bar",                100000,             0           },             
                    { "psi",                6.894413789E+3,     0           },             
                    { "lbf/ft^2",           4.788026E+1,        0           },                
                    { "N/m^2",              1,                  0           },            
                    { "kgf/m^2",            9.80665,            0           }             
                }    
            ));

            // Factors are metres per second for one unit: km/h is 1000/3600 ≈ 0.277777778, ft/min
            // is 0.3048/60 = 0.00508, and kt is 1852/3600 ≈ 0.514444444.
            Dimensions.Add(DimensionTypes.Velocity, new Dimension("Velocity", "m/s", 1, -1, 0, 0, 0, 0, 0, 0, 0, 
                new UnitCollection {                                                    // Base units: m/s
                    { "m/s",                1,                  0,  true  },       
                    { "km/h",               0.277777778,        0           },            
                    { "kph",                0.277777778,        0           },            
                    { "mph",                0.44704,            0           },         
                    { "ft/min",             0.00508,            0           },            
                    { "ft/s",               0.3048,             0           },         
                    { "kt",                 0.514444444,        0           }              
                }
            ));
            // ft/s^2 and in/s^2 reuse the length factors because their time part is already in
            // seconds; g is standard gravity.
            Dimensions.Add(DimensionTypes.Acceleration, new Dimension("Acceleration", "m/s^2", 1, -2, 0, 0, 0, 0, 0, 0, 0, 
                new UnitCollection {                                                    // Base units: m/s^2
                    { "m/s^2",              1,              0,  true  },       
                    { "g",                  9.80665,        0           },           
                    { "in/s^2",             2.54E-2,        0           },              
                    { "ft/s^2",             3.048E-1,       0           }              
                } 
            ));
            // Angle sets only the eighth exponent, the rad quasi-dimension, so its exponent list
            // is not all zeros even though a radian is a ratio of lengths.
            Dimensions.Add(DimensionTypes.Angle, new Dimension("Angle", "rad", 0, 0, 0, 0, 0, 0, 0, 1, 0, 
                new UnitCollection {                                                    // Base units: rad
                    { "rad",                1,                  0,  true  },         
                    { "deg",                DegreeToRadian,     0           }               
                }    
            ));
            // The exponents combine s^-1 with rad. rpm is 2π/60 ≈ 0.104719755 rad/s, so 60 rpm ≈
            // 6.2832 rad/s.
            Dimensions.Add(DimensionTypes.RotationSpeed, new Dimension("Rotation Speed", "rad/s", 0, -1, 0, 0, 0, 0, 0, 1, 0,   // = rad/s
                new UnitCollection {                                                    // Base units: rad/s
                    { "rad/s",              1,              0,  true  },       
                    { "rpm",                1.04719755E-1,  0           }               
                }    
            ));
            // Energy shares its exponent set with Torque. kWh is 1000 W × 3600 s = 3.6E6 J.
            Dimensions.Add(DimensionTypes.Energy, new Dimension("Energy", "kgm^2/s^2", 2, -2, 1, 0, 0, 0, 0, 0, 0,
                new UnitCollection {                                                    // Base units: J
                    { "J",                  1,              0,  true  },       
                    { "BTU",                1060,           0           },            
                    { "cal",                4.187,          0           },         
                    { "kWh",                3.6E6,          0           }              
                }    
            ));
            // Exponents 2, -3, 1 give kg·m²/s³; watt repeats W without the trailing true.
            Dimensions.Add(DimensionTypes.Power, new Dimension("Power", "kgm^2/s^3", 2, -3, 1, 0, 0, 0, 0, 0, 0,
                new UnitCollection {                                                    // Base units: W
                    { "W",                  1,              0,  true  },       
                    { "watt",               1,              0           },      
                    { "kW",                 1000,           0           },             
                    { "BTU/hr",             0.2931,         0           }                 
                }    
            ));
            // Only the temperature entries have a non-zero third value, an offset next to the
            // factor. The figures fit K = value × factor + offset: 0 C gives 273.15 K, 32 F gives
            // 32 × 0.5555555 + 255.372 ≈ 273.15 K, and 212 F gives ≈ 373.15 K.
            Dimensions.Add(DimensionTypes.Temperature, new Dimension("Temperature", "K", 0, 0, 0, 0, 1, 0, 0, 0, 0,
                new UnitCollection {                                                    // Base units: K
                    { "K",                  1,              0,  true  },            
                    { "C",                  1,         273.15           },           
                    { "degC",               1,         273.15           },            
                    { "F",                  0.5555555, 255.372          },            
                    { "degF",               0.5555555, 255.372          }                
                }    
            ));
        }
		#endregion
    }

    /// <summary>
    /// Systems of units
    /// </summary>
    public enum UnitSystems {
        /// <summary>
        /// Member values are implicit: Internal is 0, SI is 1 and English is 2.
        /// </summary>
        Internal,       // m, kg, s, K, mol
        SI,             // m, kg, s, A, K, mol
        English,        // ft, lbm, s, R, mol
        /// <summary>
        /// Spellings of the later parts: Metric is SI; Other is the column of the units the
        /// engines use internally (Internal).
        /// </summary>
        Metric = SI,
        /// <summary>
        /// Metric and Other only alias existing values, so turning 1 or 0 back into a name with
        /// Enum.ToString or Enum.GetName may give either spelling. A switch also cannot use a
        /// member and its alias as separate case labels.
        /// </summary>
        Other = Internal
    }

    /// <summary>
    /// The member order (m, s, kg, A, K, cd, mol, rad, sr) matches the positions of the nine
    /// exponent arguments passed to each Dimension in UnitTable.Initialize. For example,
    /// Frequency's 0, -1 puts -1 on s and Temperature's fifth 1 lands on K, so changes here must be
    /// kept in step with those argument lists.
    /// </summary>
    public enum DimensionExponents { 
        m,      // meters
        s,      // seconds
        kg,     // kilogram
        A,      // Amperes (current)
        K,      // degrees Kelvin (Temperature)
        cd,     // candela (luminous density)
        mol,    // mole (number of fundamental units)
        // Quasi-unit dimensions
        rad,    // radians (should be 1 as it is defined as ratio of two lengths, but removing it from system causes too
                //    many problems since angles are often used with linear motions in equations)
        sr,     // steradians (solid angle)
    }

    /// <summary>
    /// Each member is the key of one Dimensions.Add call, and Initialize adds exactly one Dimension
    /// per member, fifteen in all.
    /// </summary>
    public enum DimensionTypes {
        Length, Area, Volume,                   
        Mass,                  
        Frequency, Force, Torque, Pressure,
        Velocity, Acceleration, Angle, RotationSpeed, Energy, Power, Temperature
    }
}

using System;
using System.IO;

namespace GartaDex
{
   /// <summary>
   /// The client products that use the service layer
   /// </summary>
   public enum TelnedexProducts
   {
      Genesis, PrintStudio, PrintWizard, BrisaviaUpdater
   }

   /// <summary>
   /// Where a product keeps its data: the brand folder and, below it, the product's folder in
   /// the user's application data.
   /// </summary>
   public class TelnedexApplication
   {
      public string Brand { get; private set; }
      private string ProductFolder { get; set; }

      public string PathToAppDataParent
      {
         get
         {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Brand, ProductFolder);
         }
      }

      public static TelnedexApplication FromProduct(TelnedexProducts product)
      {
         string folder;
         switch (product)
         {
            case TelnedexProducts.PrintStudio: folder = "Print Studio"; break;
            case TelnedexProducts.PrintWizard: folder = "Print Wizard"; break;
            case TelnedexProducts.BrisaviaUpdater: folder = "Brisavia Updater"; break;
            default: folder = product.ToString(); break;
         }
         return new TelnedexApplication { Brand = "Telnedex", ProductFolder = folder };
      }
   }
}

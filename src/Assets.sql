-- Schema of the Assets database: the asset categories that Nodes.Asset.Dal.Categories reads.
CREATE DATABASE IF NOT EXISTS Assets;
USE Assets;
CREATE TABLE IF NOT EXISTS Categories (
    CategoryID INT AUTO_INCREMENT PRIMARY KEY,
    CategoryName VARCHAR(50) NOT NULL
);

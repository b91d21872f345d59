# Stand-in for the game's Amazon S3 content store: waits for the store, then puts Release/*.json as each <version>/*.json, and <version>/requiredVersion.json.
import json, os, sys, time, urllib.request
import boto3

endpoint, resources = sys.argv[1], sys.argv[2]
s3 = boto3.client("s3", endpoint_url=endpoint, region_name="us-east-1",
                  aws_access_key_id="local", aws_secret_access_key="local")
bucket = os.environ.get("BAT_S3_BUCKET", "bat-content")
for _ in range(100):
    try:
        urllib.request.urlopen(endpoint, timeout=1)
        break
    except OSError:
        time.sleep(0.1)
s3.create_bucket(Bucket=bucket)
s3.put_bucket_versioning(Bucket=bucket, VersioningConfiguration={"Status": "Enabled"})
path = os.path.join(resources, "Release")
for folder in ("Release", "GameDev", "ReleaseEven", "Dev"):
    for name in sorted(os.listdir(path)):
        if name.endswith(".json"):
            s3.upload_file(os.path.join(path, name), bucket, folder + "/" + name)
    s3.put_object(Bucket=bucket, Key=folder + "/requiredVersion.json", Body=json.dumps({"version": "1.0.0"}))
